// Part of the .NET stand-in for Unity's UnityEngine: rendering data holders (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    // Unity 4: a Renderer is a Component, not a Behaviour.
    public class Renderer : Component
    {
        private Material[] m_materials = new Material[0];
        private bool[] m_instanced = new bool[0];
        private int m_lightmapIndex = -1;

        public bool isVisible
        {
            // Unity's isVisible is true only while some camera renders the object, and Unity's
            // Renderer has an enabled flag; here visibility only means the object is active in the
            // hierarchy, and there is no enabled flag.
            get { return gameObject != null && gameObject.activeInHierarchy; }
        }

        public int lightmapIndex
        {
            get { return m_lightmapIndex; }
            set { m_lightmapIndex = value; }
        }

        /// <summary>
        /// Nothing sets this, so it is always false; Unity reports true for renderers that were
        /// statically batched.
        /// </summary>
        public bool isPartOfStaticBatch { get; }

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set
            {
                if (m_materials.Length == 0)
                {
                    m_materials = new Material[1];
                    m_instanced = new bool[1];
                }
                m_materials[0] = value;
                m_instanced[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set
            {
                m_materials = value != null ? (Material[])value.Clone() : new Material[0];
                m_instanced = new bool[m_materials.Length];
            }
        }

        // First access replaces the shared material with a per-renderer copy, as in Unity.
        public Material material
        {
            // Unity's material and materials also have setters; this stub has only the getters.
            get
            {
                if (m_materials.Length == 0)
                {
                    return null;
                }
                InstanceSlot(0);
                return m_materials[0];
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_materials.Length; i++)
                {
                    InstanceSlot(i);
                }
                return (Material[])m_materials.Clone();
            }
        }

        private void InstanceSlot(int index)
        {
            if (m_instanced[index])
            {
                return;
            }
            Material shared = m_materials[index];
            if (shared != null)
            {
                Material copy = new Material(shared);
                copy.name = shared.name + " (Instance)";
                m_materials[index] = copy;
            }
            m_instanced[index] = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Unity's MeshFilter carries mesh and sharedMesh; this stub has neither.
    /// </summary>
    public sealed class MeshFilter : Component
    {
    }

    public sealed class Mesh : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();
        private readonly List<string> m_keywords = new List<string>();

        public Material()
        {
        }

        public Material(Material source)
        {
            if (source == null)
            {
                return;
            }
            name = source.name;
            shader = source.shader;
            foreach (KeyValuePair<string, object> pair in source.m_properties)
            {
                m_properties[pair.Key] = pair.Value;
            }
            m_keywords.AddRange(source.m_keywords);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public bool HasProperty(string propertyName)
        {
            return propertyName != null && m_properties.ContainsKey(propertyName);
        }

        public void SetFloat(string propertyName, float value)
        {
            m_properties[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            object value;
            if (m_properties.TryGetValue(propertyName, out value) && value is float)
            {
                return (float)value;
            }
            return 0f;
        }

        public void SetColor(string propertyName, Color value)
        {
            m_properties[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            object value;
            if (m_properties.TryGetValue(propertyName, out value))
            {
                if (value is Color)
                {
                    return (Color)value;
                }
                if (value is Vector4)
                {
                    Vector4 v = (Vector4)value;
                    return new Color(v.x, v.y, v.z, v.w);
                }
            }
            return new Color(0f, 0f, 0f, 0f);
        }

        public void SetVector(string propertyName, Vector4 value)
        {
            m_properties[propertyName] = value;
        }

        public void SetTexture(string propertyName, Texture value)
        {
            m_properties[propertyName] = value;
        }

        public Texture GetTexture(string propertyName)
        {
            object value;
            if (m_properties.TryGetValue(propertyName, out value))
            {
                return value as Texture;
            }
            return null;
        }

        public void EnableKeyword(string keyword)
        {
            if (!m_keywords.Contains(keyword))
            {
                m_keywords.Add(keyword);
            }
        }

        public void DisableKeyword(string keyword)
        {
            m_keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return m_keywords.Contains(keyword);
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, float> s_globalFloats = new Dictionary<string, float>();

        public static void SetGlobalFloat(string propertyName, float value)
        {
            s_globalFloats[propertyName] = value;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        // Instantiate copies a texture through this constructor.
        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored, while Unity keeps it as the texture's depth buffer size.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        // Frees the texture's memory (the profiler then counts nothing for it).
        public void Release()
        {
            // Unity recreates a released render texture when it is next used, but nothing clears
            // this flag, so the profiler keeps counting the texture as zero.
            released = true;
        }

        internal bool released { get; private set; }
    }

    // Nothing is drawn: a blit records its source on the material as _MainTex, as Unity hands it to the shader.
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
            // The dest and pass arguments are ignored.
            mat.SetTexture("_MainTex", source);
        }
    }

    public sealed class Cubemap : Texture
    {
    }

    public sealed class Light : Behaviour
    {
    }

    public sealed class LightProbes : Object
    {
    }

    public static class LightmapSettings
    {
        public static LightProbes lightProbes { get; set; }
    }

    // Immediate-mode GUI: state is kept, nothing is drawn, buttons are never pressed; the host can read the labels drawn this frame.
    public static class GUI
    {
        private static readonly List<KeyValuePair<string, Color>> s_labels = new List<KeyValuePair<string, Color>>();
        private static int s_labelsFrame = -1;
        private static Color s_color = new Color(1f, 1f, 1f, 1f);
        private static Color s_contentColor = new Color(1f, 1f, 1f, 1f);

        public static Color color
        {
            get { return s_color; }
            set { s_color = value; }
        }

        public static Color contentColor
        {
            get { return s_contentColor; }
            set { s_contentColor = value; }
        }

        public static int depth { get; set; }

        /// <summary>Host view: the labels drawn this frame, in order, each with the content colour it was drawn in.</summary>
        public static List<KeyValuePair<string, Color>> labels
        {
            get
            {
                if (s_labelsFrame != Time.frameCount)
                {
                    s_labels.Clear();
                    s_labelsFrame = Time.frameCount;
                }
                return s_labels;
            }
        }

        public static void Label(Rect position, string text)
        {
            labels.Add(new KeyValuePair<string, Color>(text, s_contentColor));
        }

        public static void Box(Rect position, string text)
        {
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// The body is empty: the text is not drawn, and unlike GUI.Label in this stub it is not
        /// added to GUI.labels.
        /// </summary>
        public static void Label(string text)
        {
        }
    }

    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name, bool allowScaling = true)
        {
        }
    }
}
