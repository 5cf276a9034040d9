using UnityEngine;

namespace IRDS.Game
{
    /// <summary>
    /// Base of the race's one-per-scene components. Instance looks the scene up while no live
    /// instance is known, because some scripts read a singleton before its own Awake has run.
    /// </summary>
    public class IRDSMonobehaviorSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null, so a new scene finds its own.
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(T)) as T;
                }
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
            }
        }
    }
}
