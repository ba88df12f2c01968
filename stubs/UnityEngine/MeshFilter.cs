// Stand-in for the engine's MeshFilter: the mesh a renderer of the same object shows.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_sharedMesh;
        Mesh m_instance;  // the filter's own copy, made by the first read of mesh

        public Mesh sharedMesh
        {
            get { return m_sharedMesh; }
            set { m_sharedMesh = value; }
        }

        public Mesh mesh
        {
            get
            {
                if (m_instance == null || m_instance != m_sharedMesh)
                {
                    m_instance = m_sharedMesh != null ? m_sharedMesh.Copy() : new Mesh();
                    m_sharedMesh = m_instance;
                }
                return m_instance;
            }
            set
            {
                m_sharedMesh = value;
                m_instance = value;
            }
        }
    }
}
