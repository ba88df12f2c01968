// Stand-in for the engine's Camera: renders nothing, maps screen points to the world.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_nearClipPlane = 0.3f;
        [SerializeField] float m_fieldOfView = 60f;
        [SerializeField] float m_orthographicSize = 5f;
        [SerializeField] bool m_orthographic;
        [SerializeField] float m_aspect = -1f;  // < 0: the screen's aspect

        // First enabled camera on an active scene object.
        public static Camera main
        {
            get
            {
                // The engine's Camera.main is the first enabled camera tagged MainCamera; this
                // stub ignores tags and takes the first enabled camera of any kind.
                foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled)
                        return c;
                }
                return null;
            }
        }

        public static Camera mainCamera
        {
            get { return main; }
        }

        public float nearClipPlane
        {
            get { return m_nearClipPlane; }
            set { m_nearClipPlane = value; }
        }

        public float near
        {
            get { return m_nearClipPlane; }
            set { m_nearClipPlane = value; }
        }

        public float fieldOfView
        {
            get { return m_fieldOfView; }
            set { m_fieldOfView = value; }
        }

        public float orthographicSize
        {
            get { return m_orthographicSize; }
            set { m_orthographicSize = value; }
        }

        public bool orthographic
        {
            get { return m_orthographic; }
            set { m_orthographic = value; }
        }

        public bool isOrthoGraphic
        {
            get { return m_orthographic; }
            set { m_orthographic = value; }
        }

        public float aspect
        {
            get { return m_aspect >= 0f ? m_aspect : (float)Screen.width / Screen.height; }
            set { m_aspect = value; }
        }

        // Screen pixels (origin bottom left) and a distance along the camera's forward axis to a world point.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = m_orthographic ? m_orthographicSize
                : position.z * Mathf.Sin(m_fieldOfView * 0.5f * Mathf.PI / 180f) / Mathf.Cos(m_fieldOfView * 0.5f * Mathf.PI / 180f);
            Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * halfHeight * aspect,
                (position.y / Screen.height * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
