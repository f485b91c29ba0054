// Stand-in for Unity's Canvas (namespace UnityEngine, as in Unity): state only; nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private Camera m_WorldCamera;
        [SerializeField] private int m_SortingOrder;

        public Camera worldCamera
        {
            get => m_WorldCamera;
            set => m_WorldCamera = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }
    }
}
