// Stand-in for Unity's UI mesh effects (BaseMeshEffect, VertexHelper, UIVertex): vertices are kept in lists; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
        public Vector2 uv0;
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public int currentVertCount => m_Vertices.Count;

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        // Appends the vertices and the triangle indices as given (indices are not offset), as Unity does.
        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            if (verts != null)
                m_Vertices.AddRange(verts);
            if (indices != null)
                m_Indices.AddRange(indices);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected BaseMeshEffect() { }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
