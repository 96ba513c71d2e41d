// Stand-in for UnityEngine.Camera and CameraClearFlags (Unity engine): keeps its settings and maps world points to the viewport from its transform; renders nothing.
namespace UnityEngine
{
    /// <summary>Camera that keeps its settings and does its projection arithmetic.</summary>
    public class Camera : Behaviour
    {
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private RenderTexture m_TargetTexture;

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.gameObject.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }

        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }

        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }

        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }

        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }

        /// <summary>Normalised viewport rectangle on the screen.</summary>
        public Rect rect { get => m_Rect; set => m_Rect = value; }

        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

        /// <summary>Width over height of the camera's part of the screen (16:9 when the screen has no size).</summary>
        public float aspect
        {
            get
            {
                float height = Screen.height * m_Rect.height;
                return height > 0f ? Screen.width * m_Rect.width / height : 16f / 9f;
            }
        }

        /// <summary>Viewport x/y in 0..1 across the view, z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Quaternion rotation = transform.rotation;
            Vector3 d = position - transform.position;
            float x = Vector3.Dot(d, rotation * Vector3.right);
            float y = Vector3.Dot(d, rotation * Vector3.up);
            float z = Vector3.Dot(d, rotation * Vector3.forward);
            float halfHeight = m_Orthographic ? m_OrthographicSize : z * System.MathF.Tan(m_FieldOfView * 0.5f * System.MathF.PI / 180f);
            return new Vector3(0.5f + 0.5f * x / (halfHeight * aspect), 0.5f + 0.5f * y / halfHeight, z);
        }
    }

    /// <summary>What a camera clears before drawing.</summary>
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }
}
