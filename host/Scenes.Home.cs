namespace Host
{
    public static partial class Scenes
    {
        /// <summary>HomeScene: home, store, garage, missions, ranking, friends, mail, options, devices, maps.</summary>
        static void HomeScene()
        {
            UIScene();
        }
    }
}
