using UnityEngine;

namespace Obdatec
{
    /// <summary>
    /// A manager component on a GameObject named after T, found or made on first use and kept across
    /// scenes; the native side sends its results to that name. mInterface is the platform
    /// implementation that the manager's init binds.
    /// </summary>
    public class MonoSingleton<T, I> : MonoBehaviour where T : MonoSingleton<T, I> where I : class
    {
        private static T instance;
        protected I mInterface;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = GameObject.Find(typeof(T).Name);
                    if (go == null)
                        go = new GameObject(typeof(T).Name);
                    instance = go.GetComponent<T>();
                    if (instance == null)
                        instance = go.AddComponent<T>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }
    }
}
