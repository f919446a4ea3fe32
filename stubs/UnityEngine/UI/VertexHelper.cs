// Stand-in for Unity's UnityEngine.UI.VertexHelper: the vertex list a Graphic's mesh is built in (nothing fills it here).
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();

        public void Clear()
        {
            m_Vertices.Clear();
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = m_Vertices[i];
        }
    }
}
