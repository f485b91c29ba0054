using UnityEngine;

public class BaseMonoBehaviour : MonoBehaviour
{
    /// <summary>
    /// Virtual so a subclass can override it; Unity calls the most derived Awake.
    /// </summary>
    protected virtual void Awake()
    {
    }
}
