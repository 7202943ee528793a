using UnityEngine;

/// <summary>
/// Base for scene managers reached through a static Instance. The instance registers itself in
/// Awake; asked for earlier, it is looked up among the live objects of the scene.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so a new scene's object is found again.
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }

    public static bool SingletonInScene
    {
        get { return Instance != null; }
    }

    protected virtual void Awake()
    {
        instance = this as T;
    }
}
