namespace Host
{
    public static partial class Scenes
    {
        /// <summary>LiveStreamScene (Watch on the top screen): live streams, archive videos, live chat. Only the
        /// UI scene's root objects for now; the screen (LivestreamController) comes with its issue.</summary>
        static void LiveStreamScene()
        {
            UIScene();
        }
    }
}
