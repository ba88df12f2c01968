// Stand-in for the engine's Material: holds its main texture, draws nothing.
namespace UnityEngine
{
    public class Material : Object
    {
        Texture m_mainTexture;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            m_mainTexture = source.m_mainTexture;
        }

        public Texture mainTexture
        {
            get { return m_mainTexture; }
            set { m_mainTexture = value; }
        }
    }
}
