/*
 * Draws a regular polygon into a UI mesh, filled as a fan to the centre or as a hollow ring of
 * given thickness, with each corner's radius scaled by its entry in VerticesDistances. DrawPolygon
 * overloads set sides, distances and rotation and mark vertices dirty so OnPopulateMesh rebuilds
 * the mesh, which also writes the corner points to ColliderPath and to the PolygonCollider2D if
 * one was set. Update recomputes size, which sets the radius.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
    //// Is a regular polygon with n sides. (n==3 -> triangle / n==4 -> quadrilateral / ...)
    //// Can be made hollow also it can handle the "filling rate".

    [AddComponentMenu("UI/Extensions/Primitives/UI Polygon")]
    public class UIPolygon : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public bool fill = true;
        public float thickness = 5;
        [Range(3, 360)]
        public int sides = 3;
        [Range(0, 360)]
        public float rotation = 0;
        /// <summary>
        /// Holds one scale per corner plus a trailing slot that OnPopulateMesh overwrites with the
        /// first entry to close the outline, so its expected length is sides + 1.
        /// </summary>
        [Range(0, 1)]
        public float[] VerticesDistances = new float[3];
        /// <summary>
        /// Set only in Update, as the smaller of rect width and height.
        /// </summary>
        private float size;

        private PolygonCollider2D m_polygonCollider;
        private List<Vector2> colliderPath = new List<Vector2>();


        public void SetPolygonCollider2D(PolygonCollider2D polygonCollider)
        {
            m_polygonCollider = polygonCollider;
        }

        public List<Vector2> ColliderPath
        {
            get {
                return colliderPath;
            }
        }

        /// <summary>
        /// Texture to be used.
        /// </summary>

        public override Texture mainTexture
        {
            get
            {
                return m_Texture == null ? s_WhiteTexture : m_Texture;
            }
        }

        /// <summary>
        /// Texture to be used.
        /// </summary>

        public Texture texture
        {
            get
            {
                return m_Texture;
            }
            set
            {
                if (m_Texture == value) return;

                m_Texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public void DrawPolygon(int _sides)
        {
            sides = _sides;
            // The extra last slot stays 0 here and is filled from index 0 during mesh population.
            VerticesDistances = new float[_sides + 1];

            for (int i = 0; i < _sides; i++)
            {
                VerticesDistances[i] = 1;
            }
            rotation = 0;
            SetVerticesDirty();
        }
        public void DrawPolygon(int _sides, float[] _VerticesDistances)
        {

            sides = _sides;
            VerticesDistances = _VerticesDistances;
            rotation = 0;
            SetVerticesDirty();
        }

        public void DrawPolygon(int _sides, float[] _VerticesDistances, float _rotation)
        {
            sides = _sides;
            VerticesDistances = _VerticesDistances;
            rotation = _rotation;
            SetVerticesDirty();
        }

        void Update()
        {
            size = rectTransform.rect.width;
            if (rectTransform.rect.width > rectTransform.rect.height)
            {
                size = rectTransform.rect.height;
            }
            else
            {
                size = rectTransform.rect.width;
            }
            // Keeps thickness between 0 and half the size, e.g. size 100 caps it at 50.
            thickness = Mathf.Clamp(thickness, 0, size / 2);
        }

        protected UIVertex[] SetVbo(Vector2[] vertices, Vector2[] uvs)
        {
            // Sized for one quad; OnPopulateMesh passes four positions and four UVs.
            UIVertex[] vbo = new UIVertex[4];
            for (int i = 0; i < vertices.Length; i++)
            {
                var vert = UIVertex.simpleVert;
                vert.color = color;
                vert.position = vertices[i];
                vert.uv0 = uvs[i];
                vbo[i] = vert;
            }
            return vbo;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();

            Vector2 prevX = Vector2.zero;
            Vector2 prevY = Vector2.zero;
            Vector2 uv0 = new Vector2(0, 0);
            Vector2 uv1 = new Vector2(0, 1);
            Vector2 uv2 = new Vector2(1, 1);
            Vector2 uv3 = new Vector2(1, 0);

            float Vangle, x, y;
            float cos, sin;
            float angleStep = (360f / sides);
            int df = sides + 1;
            // An array of the wrong length, e.g. a mismatched one passed to an overload, is
            // replaced with every corner at 1.
            if (VerticesDistances.Length != df)
            {
                VerticesDistances = new float[df];
                for (int i = 0; i < df - 1; i++)
                {
                    VerticesDistances[i] = 1;
                }
            }

            // ここでコライダー用の頂点座標リストを生成してく
            colliderPath.Clear();
            for (int i = 0; i < df - 1; i++)
            {
                // Radius is pivot.x times size times the corner scale; the minus sign puts corner
                // i at its angle plus 180°. Example: pivot 0.5, size 100, scale 1 give x = -50, so
                // the corner lies 50 units out.
                x = -rectTransform.pivot.x * size * VerticesDistances[i];

                float rad = Mathf.Deg2Rad * (i * angleStep + rotation);
                float c = Mathf.Cos(rad);
                float s = Mathf.Sin(rad);
                colliderPath.Add(new Vector2(x * c, x * s));
            }

            if (m_polygonCollider != null)
            {
                m_polygonCollider.points = colliderPath.ToArray();
            }

            // Copying corner 0 into the last slot makes the final iteration end where the first
            // began, closing the shape.
            VerticesDistances[df - 1] = VerticesDistances[0];
            for (int i = 0; i < df; i++)
            {
                // vertex
                x = -rectTransform.pivot.x * size * VerticesDistances[i];
                // Inner ring radius: adding thickness to the negative x shrinks it, e.g. -50 + 5 =
                // -45, a ring 5 units wide.
                y = -rectTransform.pivot.x * size * VerticesDistances[i] + thickness;
                Vangle = Mathf.Deg2Rad * (i * angleStep + rotation);
                cos = Mathf.Cos(Vangle);
                sin = Mathf.Sin(Vangle);

                uv0 = new Vector2(0, 1);
                uv1 = new Vector2(1, 1);
                uv2 = new Vector2(1, 0);
                uv3 = new Vector2(0, 0);

                // Each quad joins the previous corner to the current one; prevX starts at zero for
                // the first iteration.
                Vector2 pos1 = prevX;
                Vector2 pos2 = new Vector2(x * cos, x * sin);

                Vector2 pos3;
                Vector2 pos4;


                if (fill == true)
                {
                    // Collapsing both inner points to the centre turns the quad into a pie slice.
                    pos3 = Vector2.zero;
                    pos4 = Vector2.zero;
                }
                else
                {
                    pos3 = new Vector2(y * cos, y * sin);
                    pos4 = prevY;
                }

                prevX = pos2;
                prevY = pos3;

                vh.AddUIVertexQuad(SetVbo(new[] { pos1, pos2, pos3, pos4 }, new[] { uv0, uv1, uv2, uv3 }));
            }
        }
    }
}
