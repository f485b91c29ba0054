using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The finger path through the selected cells. Points are in the grid's local space.
/// </summary>
public class Line : MonoBehaviour
{
    private List<Vector3> points = new List<Vector3>();

    public void Clear()
    {
        points.Clear();
    }

    public void Add(Vector3 position)
    {
        points.Add(position);
    }

    public void RemoveLast()
    {
        if (points.Count > 0)
        {
            points.RemoveAt(points.Count - 1);
        }
    }
}
