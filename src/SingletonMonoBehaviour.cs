/*
 * Gives a MonoBehaviour type one shared instance. A component whose Awake runs while no instance
 * is held registers itself; otherwise Instance builds a new GameObject named after T with T
 * attached.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour
	where T: MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // Unity's overloaded null check is also true for a destroyed object, so accessing
            // Instance after destruction builds a fresh one.
            if (SingletonMonoBehaviour<T>.instance == null)
            {
                SingletonMonoBehaviour<T>.instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }

            return SingletonMonoBehaviour<T>.instance;
        }
    }

    protected virtual void Awake()
    {
        if (SingletonMonoBehaviour<T>.instance == null)
        {
            SingletonMonoBehaviour<T>.instance = GetComponent<T>();
        }
    }
}
