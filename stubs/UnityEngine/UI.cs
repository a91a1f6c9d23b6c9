// Stand-in for Unity's canvas and UI: Mesh, Material, CanvasRenderer (keeps the mesh it was given, so
// a host can read what shows), Graphic and its end-of-frame rebuild, VertexHelper, Dropdown, Slider
// and RawImage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Color32[] colors32 = new Color32[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
            colors32 = new Color32[0];
        }
    }

    public class Material : Object { }

    public sealed class CanvasRenderer : Component
    {
        public Mesh mesh { get; private set; }
        public Material material { get; private set; }

        /// <summary>
        /// This stub drops the texture argument, while Unity's CanvasRenderer uses it as the
        /// texture the material draws with.
        /// </summary>
        public void SetMaterial(Material material, Texture texture) => this.material = material;

        public void SetMesh(Mesh mesh) => this.mesh = mesh;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        bool dirty;

        public void SetVerticesDirty() => dirty = true;

        protected virtual void OnPopulateMesh(Mesh m) { }

        /// <summary>A Graphic's object carries a CanvasRenderer, and a new Graphic is dirty.</summary>
        internal override void Added()
        {
            if (!GetComponent<CanvasRenderer>())
            {
                gameObject.AddComponent<CanvasRenderer>();
            }
            dirty = true;
        }

        /// <summary>The canvas rebuild: a dirty Graphic fills a mesh and hands it to its CanvasRenderer.</summary>
        internal void Rebuild()
        {
            if (dirty)
            {
                dirty = false;
                Mesh m = new Mesh();
                OnPopulateMesh(m);
                GetComponent<CanvasRenderer>().SetMesh(m);
            }
        }
    }

    public class MaskableGraphic : Graphic { }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public struct UIVertex { }

    public sealed class VertexHelper : IDisposable
    {
        readonly List<Vector3> positions = new List<Vector3>();
        readonly List<Color32> colors = new List<Color32>();
        readonly List<Vector2> uvs = new List<Vector2>();
        readonly List<int> indices = new List<int>();

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            positions.Add(position);
            colors.Add(color);
            uvs.Add(uv0);
        }

        public void AddTriangle(int idx0, int idx1, int idx2) => indices.AddRange(new[] { idx0, idx1, idx2 });

        public void FillMesh(Mesh mesh)
        {
            mesh.vertices = positions.ToArray();
            mesh.colors32 = colors.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = indices.ToArray();
        }

        public void Dispose() { }
    }

    public class Dropdown : MonoBehaviour
    {
        public List<OptionData> options = new List<OptionData>();
        public int value;

        public void AddOptions(List<string> options) => this.options.AddRange(options.Select(o => new OptionData(o)));

        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }
    }

    public class Slider : MonoBehaviour
    {
        /// <summary>
        /// This value is a plain field, so it is not clamped to the slider's range and nothing is
        /// notified when it changes, unlike Unity's Slider, whose setter does both.
        /// </summary>
        public float value;
        public float maxValue = 1;
    }
}
