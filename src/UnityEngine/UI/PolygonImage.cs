/*
 * Replaces the rectangle an Image would draw with the sprite's own mesh, so only the sprite's
 * outline area is drawn. When the graphic rebuilds, ModifyMesh first checks that it is looking at
 * the four-vertex quad of a Simple image. It then maps each sprite vertex from sprite space into
 * the RectTransform and copies the sprite's triangle indices in place of the quad.
 */
namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/PolygonImage", 16)]
    [RequireComponent(typeof(Image))]
    public class PolygonImage : BaseMeshEffect
    {
        /// <summary>
        /// These are scratch buffers shared by every instance to avoid allocation. UIVertex is a
        /// struct, so each Add stores a copy of its current values.
        /// </summary>
        private static Vector3[] fourCorners = new Vector3[4];
        private static UIVertex vertice = new UIVertex();
        private RectTransform rectTransform;
        private Image image;

        protected PolygonImage() { }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!isActiveAndEnabled)
                return;

            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }

            if (image == null)
            {
                image = GetComponent<Image>();
            }

            if (image.type != Image.Type.Simple)
                return;

            Sprite sprite = image.overrideSprite;
            // Six indices means the sprite mesh is already a two-triangle quad, so the default
            // mesh is kept.
            if (sprite == null || sprite.triangles.Length == 6)
                return;

            // Only the plain four-vertex quad is replaced.
            if (vh.currentVertCount != 4)
                return;

            rectTransform.GetLocalCorners(fourCorners);

            int vertexLength = sprite.vertices.Length;
            var allVertices = new System.Collections.Generic.List<UIVertex>(vertexLength);

            var center = (Vector2)sprite.bounds.center;
            var bSize = new Vector2(1 / sprite.bounds.size.x, 1 / sprite.bounds.size.y);

            for (int i = 0; i < vertexLength; ++i)
            {
                // Normalizes into 0 to 1 across the sprite bounds. With center (0,0) and size
                // (2,4), vertex (-1,1) gives x 0 and y 0.75, which the Lerp below places at the
                // left edge, three quarters of the way up.
                var x = (sprite.vertices[i].x - center.x) * bSize.x + 0.5f;
                var y = (sprite.vertices[i].y - center.y) * bSize.y + 0.5f;

                // GetLocalCorners fills bottom-left, top-left, top-right, bottom-right, so corners
                // 0 and 2 span the whole rect.
                vertice.position = new Vector2(Mathf.Lerp(fourCorners[0].x, fourCorners[2].x, x), Mathf.Lerp(fourCorners[0].y, fourCorners[2].y, y));
                vertice.color = image.color;
                vertice.uv0 = sprite.uv[i];
                allVertices.Add(vertice);
            }

            int indiceLength = sprite.triangles.Length;
            var allIndices = new System.Collections.Generic.List<int>(indiceLength);
            for (int i = 0; i < indiceLength; i++)
            {
                allIndices.Add(sprite.triangles[i]);
            }

            // Clear drops the original quad so only the sprite mesh remains.
            vh.Clear();
            vh.AddUIVertexStream(allVertices, allIndices);
        }
    }
}
