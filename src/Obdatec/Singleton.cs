namespace Obdatec.Extend
{
    /// <summary>
    /// One lazily made instance per type, made through its non-public constructor; OnSingletonInit
    /// runs once before the instance is kept, so an init that throws leaves none.
    /// </summary>
    public abstract class Singleton<T> where T : Singleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    T created = (T)System.Activator.CreateInstance(typeof(T), true);
                    created.OnSingletonInit();
                    instance = created;
                }
                return instance;
            }
        }

        public virtual void OnSingletonInit() { }
    }
}
