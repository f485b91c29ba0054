using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of a prefab. Spawn returns an active instance (an inactive one of the same
/// prefab when there is one); Recycle only deactivates, so the instance keeps its parent and the
/// caller places it again after the next Spawn.
/// </summary>
public static class ObjectPool
{
    private static Dictionary<GameObject, List<GameObject>> instances = new Dictionary<GameObject, List<GameObject>>();

    public static GameObject Spawn(GameObject prefab)
    {
        return Spawn(prefab, prefab.transform.position, prefab.transform.rotation);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position)
    {
        return Spawn(prefab, position, prefab.transform.rotation);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        List<GameObject> list;
        if (!instances.TryGetValue(prefab, out list))
        {
            list = new List<GameObject>();
            instances.Add(prefab, list);
        }

        // Instances destroyed with their scene are dropped.
        list.RemoveAll(instance => instance == null);

        GameObject go = list.Find(instance => !instance.activeSelf);
        if (go == null)
        {
            go = Object.Instantiate(prefab);
            list.Add(go);
        }

        go.transform.position = position;
        go.transform.rotation = rotation;
        go.SetActive(true);

        return go;
    }

    /// <summary>
    /// Safe to call twice and on an instance that is already destroyed.
    /// </summary>
    public static void Recycle(GameObject go)
    {
        if (go == null || !go.activeSelf)
        {
            return;
        }
        go.SetActive(false);
    }
}
