/*
 * Loads the one ScriptableObject asset named after T from Resources on first access and caches it.
 */
using UnityEngine;

public abstract class SingletonScriptableObject<T> : ScriptableObject
	where T: ScriptableObject
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if(instance == null)
            {
                // Returns the asset itself, not a copy. If no asset is found, the cache stays null
                // and the load is retried on the next access.
                instance = Resources.Load<T>(typeof(T).Name);
            }
            return instance;
        }
    }
}
