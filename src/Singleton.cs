/// <summary>
/// Holds one eagerly created instance of T per type argument, reached through Instance.
/// </summary>
public class Singleton<T> where T : class , new()
    {
        private static readonly T singleton = new T();

        public static T Instance
        {
            get { return singleton; }
        }
    }
