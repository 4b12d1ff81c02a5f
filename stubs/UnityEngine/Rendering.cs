// Stand-in for Unity's renderers, particles, lights, animator, canvas and gizmos (state only, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        private static readonly List<string> names = new List<string> { "Default" };

        public static int NameToID(string name)
        {
            // An unknown name is added as a new layer here, unlike Unity, which knows only the
            // sorting layers set up in the project and adds none at runtime.
            int i = names.IndexOf(name ?? "Default");
            if (i < 0)
            {
                names.Add(name);
                i = names.Count - 1;
            }
            return i;
        }

        public static string IDToName(int id)
        {
            return id >= 0 && id < names.Count ? names[id] : "";
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_SortingOrder;
        private bool visible;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(m_SortingLayerID); }
            set { m_SortingLayerID = SortingLayer.NameToID(value); }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        /// <summary>
        /// Read-only here, unlike Unity, where sharedMaterials can also be assigned.
        /// </summary>
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
        }

        // Like Unity, the first use of material gives this renderer its own copy of the shared material.
        private Material ownMaterial;

        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (ownMaterial == null || shared != ownMaterial)
                {
                    ownMaterial = shared != null ? new Material(shared) : new Material();
                    sharedMaterial = ownMaterial;
                }
                return ownMaterial;
            }
        }

        // Plain estimate with no mesh: a unit box scaled by the transform.
        // Culling: OnBecameVisible/OnBecameInvisible as a renderer's bounds enter or leave the main camera's view.
        internal static void UpdateVisibility()
        {
            Camera cam = Camera.main;
            if (cam == null)
            {
                return;
            }
            Vector3 c = cam.transform.position;
            float h = cam.orthographicSize, w = h * cam.aspect;
            foreach (Renderer r in Object.FindObjectsOfType<Renderer>())
            {
                Bounds b = r.bounds;
                bool now = r.enabled && b.max.x >= c.x - w && b.min.x <= c.x + w && b.max.y >= c.y - h && b.min.y <= c.y + h;
                if (now != r.visible)
                {
                    r.visible = now;
                    r.gameObject.SendMessage(now ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Abs(transform.lossyScale)); }
        }

        protected static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds b = m_Sprite.bounds;
                Vector3 s = transform.lossyScale;
                Vector3 center = transform.position + new Vector3(b.center.x * s.x, b.center.y * s.y, b.center.z * s.z);
                return new Bounds(center, Vector3.Scale(b.size, Abs(s)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];
        [SerializeField] private float m_StartWidth = 1f;
        [SerializeField] private float m_EndWidth = 1f;
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private Color m_EndColor = Color.white;

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref m_Positions, Mathf.Max(0, count));
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            m_StartWidth = start;
            m_EndWidth = end;
        }

        public void SetColors(Color start, Color end)
        {
            m_StartColor = start;
            m_EndColor = end;
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_EnableEmission = true;
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private float m_StartSize = 1f;

        [System.NonSerialized] private bool playing;

        /// <summary>
        /// Since no particles are simulated, this stays true until the system is disabled; in Unity
        /// a system that does not loop stops playing once its duration and particles run out.
        /// </summary>
        public bool isPlaying
        {
            get { return playing; }
        }

        public bool enableEmission
        {
            get { return m_EnableEmission; }
            set { m_EnableEmission = value; }
        }

        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public float startSize
        {
            get { return m_StartSize; }
            set { m_StartSize = value; }
        }

        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system.playing = true;
            }
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake)
            {
                playing = true;
            }
        }

        private void OnDisable()
        {
            playing = false;
        }
    }

    public class Light : Behaviour
    {
        [SerializeField] private float m_Intensity = 1f;

        public float intensity
        {
            get { return m_Intensity; }
            set { m_Intensity = value; }
        }
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }
    }

    public class Canvas : Behaviour
    {
        [SerializeField] private int m_SortingLayerID;

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set { m_IgnoreParentGroups = value; }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
