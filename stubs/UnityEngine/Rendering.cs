// Stand-in for the Unity engine (not Unity itself): rendering and sound are not rebuilt; these
// types keep what the game sets, so a text view of the screen can show it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];

        public int vertexCount
        {
            get { return vertices.Length; }
        }

        public void Clear()
        {
            vertices = new Vector3[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
            colors = new Color[0];
        }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh mesh
        {
            get { return m_Mesh ?? (m_Mesh = new Mesh()); }
            set { m_Mesh = value; }
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 textureScale = new Vector2(1, 1);

        public Material()
            : this("Default-Material")
        {
        }

        public Material(string name)
        {
            this.name = name;
        }

        public void SetColor(string propertyName, Color value)
        {
            color = value;
        }

        public void SetTextureScale(string propertyName, Vector2 scale)
        {
            textureScale = scale;
        }
    }

    /// <summary>
    /// As in Unity, reading material or materials gives the renderer its own copies, so tinting one
    /// renderer leaves the shared material and the other renderers alone.
    /// </summary>
    public class MeshRenderer : Component
    {
        private Material[] m_Materials = { new Material() };
        private bool m_Own;

        public Material material
        {
            get { return materials[0]; }
            set
            {
                m_Materials = new[] { value };
                m_Own = false;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!m_Own)
                {
                    m_Materials = m_Materials.Select(m => (Material)m.Copy()).ToArray();
                    m_Own = true;
                }
                return m_Materials;
            }
            set
            {
                m_Materials = value;
                m_Own = false;
            }
        }

        internal override void OnCloned(Dictionary<Object, Object> map)
        {
            m_Own = false;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); }
        }

        /// <summary>
        /// A plain perspective projection from the camera's transform: pixels from the bottom left,
        /// z is the distance in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var r = transform.rotation;
            var local = new Quaternion(-r.x, -r.y, -r.z, r.w) * (position - transform.position);
            var scale = Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.PI / 360);
            return new Vector3(Screen.width / 2f + local.x / local.z * scale,
                               Screen.height / 2f + local.y / local.z * scale, local.z);
        }
    }

    public class AudioClip : Object
    {
        public float length = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public float spatialBlend;
        public float minDistance = 1;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();

        /// <summary>
        /// A plain estimate: each character 0.6 of the font size wide.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            var len = content.text == null ? 0 : content.text.Length;
            return new Vector2(len * fontSize * 0.6f, fontSize * 1.2f);
        }
    }

    public static class GUI
    {
        /// <summary>
        /// The stand-in's own record of the labels drawn in the last frame.
        /// </summary>
        public static readonly List<string> Labels = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Labels.Add(text);
        }
    }
}
