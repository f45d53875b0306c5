/*
 * Lazy singleton accessor. The first access to Instance caches an existing scene object of type T,
 * or creates one on a new GameObject that persists across scene loads.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{

    private static T _instance;
    private static object _lock = new object();

    public static T Instance
    {
        get
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                    int singletonCount = FindObjectsOfType(typeof(T)).Length;

                    // With more than one T in the scene, the first one found is cached and
                    // returned, and none is created.
                    if (singletonCount > 1)
                    {
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) " + typeof(T).ToString();

                        // Only a created instance survives scene loads. If a cached one is
                        // destroyed, Unity's null comparison makes the next access search again.
                        DontDestroyOnLoad(singleton);
                    }
                }

                return _instance;
            }
        }
    }
}
