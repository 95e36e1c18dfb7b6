// Stand-in for the engine (UnityEngine): renderers, materials, shaders, lights and sprites. Nothing is drawn;
// they hold what is set on them. There is no graphics device (SystemInfo.graphicsDeviceType is Null).
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private readonly Dictionary<int, MaterialPropertyBlock> m_blocks = new Dictionary<int, MaterialPropertyBlock>();

        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        /// <summary>
        /// The getter gives back the shared material itself. In Unity, reading material makes a
        /// copy for this renderer the first time, so changing that copy leaves other renderers
        /// alone.
        /// </summary>
        public Material material
        {
            get => sharedMaterial;
            set => sharedMaterial = value;
        }

        /// <summary>Fills properties with the values set for the material at materialIndex.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            properties.m_colors.Clear();
            if (m_blocks.TryGetValue(materialIndex, out MaterialPropertyBlock block))
                foreach (KeyValuePair<int, Color> pair in block.m_colors) properties.m_colors[pair.Key] = pair.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            var copy = new MaterialPropertyBlock();
            foreach (KeyValuePair<int, Color> pair in properties.m_colors) copy.m_colors[pair.Key] = pair.Value;
            m_blocks[materialIndex] = copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component { }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_positions = new Vector3[0];

        public bool loop;
        public bool useWorldSpace = true;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public float widthMultiplier = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public int positionCount
        {
            get => m_positions.Length;
            set => System.Array.Resize(ref m_positions, value);
        }

        public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, Color> m_colors = new Dictionary<int, Color>();

        public void SetColor(int nameID, Color value) => m_colors[nameID] = value;
    }

    public class Material : Object
    {
        private readonly Dictionary<int, Color> m_colors = new Dictionary<int, Color>();

        public Material(Shader shader) => this.shader = shader;

        public Shader shader { get; set; }

        public Color GetColor(int nameID) => m_colors.TryGetValue(nameID, out Color c) ? c : default;
    }

    /// <summary>A shader is known by name and declares no properties.</summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        private readonly List<(int id, ShaderPropertyType type)> m_properties = new List<(int, ShaderPropertyType)>();

        /// <summary>
        /// An unknown name gets a new, empty shader that is then kept under that name. Unity's
        /// Shader.Find returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!s_shaders.TryGetValue(name, out Shader shader))
                s_shaders[name] = shader = new Shader { name = name };
            return shader;
        }

        public int GetPropertyCount() => m_properties.Count;
        public ShaderPropertyType GetPropertyType(int propertyIndex) => m_properties[propertyIndex].type;
        public int GetPropertyNameId(int propertyIndex) => m_properties[propertyIndex].id;
    }

    public class Sprite : Object { }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float range = 10f;
        public float intensity = 1f;
        public LightShadows shadows = LightShadows.None;
    }

    public enum LightType
    {
        Point
    }

    public enum LightShadows
    {
        None
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public static class SystemInfo
    {
        public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.Null;
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Null
    }

    public enum ShaderPropertyType
    {
        Color
    }

    public enum ShadowCastingMode
    {
        Off,
        On
    }
}
