// Stand-in for the Unity engine's UI: graphics rebuilt by the canvas, images, buttons and the pointer event.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
        public Vector2 uv0;
        public static UIVertex simpleVert => new UIVertex { color = Color.white };
    }

    public class VertexHelper
    {
        List<UIVertex> m_vertices = new List<UIVertex>();
        public void Clear() { m_vertices.Clear(); }
        public void AddUIVertexQuad(UIVertex[] verts) { m_vertices.AddRange(verts); }
    }

    /// <summary>Marked dirty by SetVerticesDirty or when enabled; the canvas rebuild then calls OnPopulateMesh.</summary>
    public class Graphic : MonoBehaviour
    {
        protected static Texture s_WhiteTexture = new Texture();
        internal bool dirty;
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        public virtual Texture mainTexture => s_WhiteTexture;
        public void SetVerticesDirty() { dirty = true; }
        /// <summary>
        /// Does nothing here; in Unity it marks the material for rebuild.
        /// </summary>
        public void SetMaterialDirty() { }
        protected void OnEnable() { dirty = true; }
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
        internal void Rebuild() { OnPopulateMesh(new VertexHelper()); }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        /// <summary>
        /// A plain field; Unity's Image clamps fillAmount to 0 to 1.
        /// </summary>
        public float fillAmount = 1f;
        public Material material;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent
        {
            List<Action> m_calls = new List<Action>();
            public void AddListener(Action call) { m_calls.Add(call); }
            public void RemoveAllListeners() { m_calls.Clear(); }
            public void Invoke() { foreach (var c in m_calls.ToArray()) { c(); } }
        }

        // Not serialized: a copy of a button gets listeners of its own.
        ButtonClickedEvent m_onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_onClick;
        public bool interactable = true;
        public Image image => GetComponent<Image>();
        /// <summary>
        /// Returns only the flag; Unity also gives false when a parent CanvasGroup blocks
        /// interaction.
        /// </summary>
        public bool IsInteractable() { return interactable; }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
