// Stand-in for the engine's Renderer, MeshRenderer and SkinnedMeshRenderer: draw nothing, keep materials, give the mesh's world box.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_enabled = true;
        [SerializeField] Material[] m_materials = new Material[0];
        Material[] m_instances = new Material[0];  // the copies this renderer made (material getter)

        public bool enabled
        {
            get { return m_enabled; }
            // Unlike the engine, where a disabled renderer stops drawing its object, this only
            // stores the flag, since nothing is drawn here either way.
            set { m_enabled = value; }
        }

        // Reading gives this renderer's own copy of the material (made once), as the engine does.
        public Material material
        {
            get { return m_materials.Length > 0 ? Instance(0) : null; }
            set
            {
                if (m_materials.Length == 0)
                    m_materials = new Material[1];
                m_materials[0] = value;
            }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[m_materials.Length];
                for (int i = 0; i < result.Length; i++)
                    result[i] = Instance(i);
                return result;
            }
            set { m_materials = (Material[])value.Clone(); }
        }

        Material Instance(int i)
        {
            Material shared = m_materials[i];
            if (shared == null)
                return null;
            if (m_instances.Length != m_materials.Length)
                System.Array.Resize(ref m_instances, m_materials.Length);
            if (m_instances[i] != shared)
            {
                Material copy = new Material(shared);
                copy.name = shared.name + " (Instance)";
                m_instances[i] = copy;
                m_materials[i] = copy;
            }
            return m_materials[i];
        }

        internal virtual Mesh BoundsMesh()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            return filter != null ? filter.sharedMesh : null;
        }

        // World axis-aligned box of the 8 corners of the mesh's box through the object's transform.
        public Bounds bounds
        {
            get
            {
                Mesh mesh = BoundsMesh();
                if (mesh == null)
                    return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                Bounds world = new Bounds();
                for (int i = 0; i < 8; i++)
                {
                    Vector3 c = local.center + new Vector3((i & 1) == 0 ? -local.extents.x : local.extents.x,
                        (i & 2) == 0 ? -local.extents.y : local.extents.y, (i & 4) == 0 ? -local.extents.z : local.extents.z);
                    Vector3 w = new Vector3(m.m00 * c.x + m.m01 * c.y + m.m02 * c.z + m.m03,
                        m.m10 * c.x + m.m11 * c.y + m.m12 * c.z + m.m13,
                        m.m20 * c.x + m.m21 * c.y + m.m22 * c.z + m.m23);
                    if (i == 0)
                        world = new Bounds(w, Vector3.zero);
                    else
                        world.Encapsulate(w);
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh m_sharedMesh;

        public Mesh sharedMesh
        {
            get { return m_sharedMesh; }
            set { m_sharedMesh = value; }
        }

        internal override Mesh BoundsMesh()
        {
            return m_sharedMesh != null ? m_sharedMesh : base.BoundsMesh();
        }
    }
}
