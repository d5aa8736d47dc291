// Stand-in for Unity's renderers and render assets (UnityEngine.Renderer kinds, Material, Shader, textures, Sprite): they keep what is set on them; bounds follow the transform; materials are instanced per renderer as in Unity.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];

        public bool enabled { get; set; } = true;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        /// <summary>The mesh box in local space (a unit cube unless set).</summary>
        public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);

        /// <summary>World axis-aligned box of localBounds under the transform's position, rotation and lossyScale.</summary>
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 scale = t.lossyScale;
                Vector3 c = localBounds.center;
                Vector3 e = localBounds.extents;
                Bounds result = new Bounds(t.position + t.rotation * Vector3.Scale(c, scale), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    result.Encapsulate(t.position + t.rotation * Vector3.Scale(c + corner, scale));
                }
                return result;
            }
        }

        /// <summary>Setting assigns the materials as they are; reading gives, as in Unity, this renderer's own copies, named "&lt;name&gt; (Instance)", made on first read.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _materials.Length; i++)
                {
                    _materials[i] = Instanced(_materials[i]);
                }
                return (Material[])_materials.Clone();
            }
            set => _materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        public Material material
        {
            get
            {
                if (_materials.Length == 0)
                {
                    return null;
                }
                _materials[0] = Instanced(_materials[0]);
                return _materials[0];
            }
            set => SetFirst(value);
        }

        private void SetFirst(Material value)
        {
            if (_materials.Length == 0)
            {
                _materials = new Material[1];
            }
            _materials[0] = value;
        }

        private Material Instanced(Material m)
        {
            if (m == null || m.instanceOwner == this)
            {
                return m;
            }
            return new Material(m) { name = m.name + " (Instance)", instanceOwner = this };
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class Material : Object
    {
        private Dictionary<string, object> _properties;
        private HashSet<string> _keywords;

        [System.NonSerialized]
        internal Renderer instanceOwner;

        public Material(Shader shader)
        {
            this.shader = shader;
            _properties = new Dictionary<string, object>();
            _keywords = new HashSet<string>();
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _properties = new Dictionary<string, object>(source._properties);
            _keywords = new HashSet<string>(source._keywords);
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public Color GetColor(string name) => _properties.TryGetValue(name, out object v) && v is Color c ? c : default(Color);

        public void SetColor(string name, Color value) => _properties[name] = value;

        public Texture GetTexture(string name) => _properties.TryGetValue(name, out object v) ? v as Texture : null;

        public void SetTexture(string name, Texture value) => _properties[name] = value;

        public Vector2 GetTextureOffset(string name) => _properties.TryGetValue(name + "_Offset", out object v) && v is Vector2 o ? o : Vector2.zero;

        public void SetTextureOffset(string name, Vector2 value) => _properties[name + "_Offset"] = value;

        public void EnableKeyword(string keyword) => _keywords.Add(keyword);

        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);
    }

    public class Shader : Object
    {
    }

    public class ShaderVariantCollection : Object
    {
        /// <summary>
        /// Empty in this stub; Unity's WarmUp compiles all the shader variants in the collection
        /// ahead of use.
        /// </summary>
        public void WarmUp()
        {
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public int requestedMipmapLevel { get; set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int width { get; }

        public int height { get; }

        public int depth { get; }

        /// <summary>
        /// Always true and allocates nothing; Unity's Create makes the hardware texture and returns
        /// false when that fails.
        /// </summary>
        public bool Create() => true;
    }

    public class Sprite : Object
    {
    }
}
