// A stand-in for the Unity engine: meshes, renderers, texts and buttons as plain data; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices;
        public Vector3[] normals;
        public Vector2[] uv;
        public int[] triangles;

        public void RecalculateBounds()
        {
        }

        public void RecalculateNormals()
        {
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public sealed class Material
    {
        public Color color;
    }

    public sealed class MeshRenderer : Component
    {
        /// <summary>
        /// Each renderer has its own material, as the engine gives it on first use.
        /// </summary>
        public Material material { get; } = new Material();
    }

    public sealed class TextMesh : Component
    {
        public string text;
    }
}

namespace UnityEngine.UI
{
    public sealed class Text : Component
    {
        public string text;
    }

    public sealed class Button : Component
    {
        public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public sealed class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke() => listeners.ForEach(call => call());
    }
}
