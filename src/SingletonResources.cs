/*
 * Works like SingletonMonoBehaviour, except that a missing instance is made by cloning a prefab
 * loaded from Resources by the type's name.
 */
using UnityEngine;

public class SingletonResources<T> : MonoBehaviour
	where T: MonoBehaviour
{
    private static T instance = null;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // The prefab must sit at a Resources root under exactly typeof(T).Name. The clone
                // is cached, not the asset.
                instance = Instantiate(Resources.Load<T>(typeof(T).Name));
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = GetComponent<T>();
        }
    }
}
