using UnityEngine;

//  Use only for objects which are used more then once. "isPersistant" - is true means DontDestroyOnLoad
public class Singleton<Instance> : MonoBehaviour where Instance : Singleton<Instance>
{
    public static Instance instance;
    public bool isPersistant;

    /// <summary>
    /// Persistent: the first instance is kept and later ones are destroyed. Non-persistent: each
    /// Awake overwrites instance.
    /// </summary>
    public virtual void Awake()
    {
        if (isPersistant)
        {
            // DontDestroyOnLoad works only on root objects, so detach first.
            transform.parent = null;
            if (!instance)
            {
                instance = this as Instance;
            }
            else
            {
                Destroy(gameObject);
            }
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            instance = this as Instance;
        }
    }
}
