/*
 * Generic singleton base. Instance caches the object of type T that FindObjectOfType finds and
 * logs when there is none. In Awake, an object that is not the cached instance destroys itself.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T) FindObjectOfType(typeof(T));
                if (instance == null)
                {
                    Debug.Log(typeof(T) + "is nothing");
                }
            }

            return instance;
        }
        // The setter lets other code replace or clear the cached instance directly.
        set { instance = value; }
    }

    //原因がなければ継承先でAwakeを使わない
    protected virtual void Awake()
    {
        CheckInstance();
    }

    protected bool CheckInstance()
    {
        if (this == Instance)
        {
            return true;
        }

        // Destroys the whole GameObject, not just this component, and returns false so an
        // overriding Awake can stop.
        Destroy(gameObject);
        return false;
    }
}
