// Part of the .NET stand-in for Unity's UnityEngine: the camera and its projections (perspective and orthographic).
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private float m_fieldOfView = 60f;
        private float m_nearClipPlane = 0.3f;
        private float m_farClipPlane = 1000f;
        private float m_depth;
        private int m_cullingMask = -1;
        private bool m_orthographic;
        private float m_orthographicSize = 5f;
        /// <summary>
        /// Stays at the full viewport because this stub has no rect property to change it, unlike
        /// Unity's settable Camera.rect, so pixelRect always spans the whole Screen (with the
        /// defaults, 1024 by 768 pixels at origin 0,0).
        /// </summary>
        private Rect m_rect = new Rect(0f, 0f, 1f, 1f);

        // The first enabled camera on an active GameObject tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (IsLive(camera) && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        private static bool IsLive(Camera camera)
        {
            return camera != null && camera.enabled && camera.gameObject != null && camera.gameObject.activeInHierarchy;
        }

        // Vertical field of view in degrees.
        public float fieldOfView
        {
            get { return m_fieldOfView; }
            set { m_fieldOfView = value; }
        }

        public float nearClipPlane
        {
            get { return m_nearClipPlane; }
            set { m_nearClipPlane = value; }
        }

        public float farClipPlane
        {
            get { return m_farClipPlane; }
            set { m_farClipPlane = value; }
        }

        public float depth
        {
            get { return m_depth; }
            set { m_depth = value; }
        }

        // The texture the camera renders into instead of the screen (null: the screen).
        public RenderTexture targetTexture { get; set; }

        public int cullingMask
        {
            get { return m_cullingMask; }
            set { m_cullingMask = value; }
        }

        public bool orthographic
        {
            get { return m_orthographic; }
            set { m_orthographic = value; }
        }

        // Half the vertical size of the view volume in world units.
        public float orthographicSize
        {
            get { return m_orthographicSize; }
            set { m_orthographicSize = value; }
        }

        // Width / height of the pixel rect.
        public float aspect
        {
            // Always derived from the pixel rect here (1024 / 768 gives about 1.333). Unity's
            // aspect can also be set, which overrides the screen ratio.
            get
            {
                Rect pixels = pixelRect;
                return pixels.height > 0f ? pixels.width / pixels.height : 1f;
            }
        }

        public Rect pixelRect
        {
            get
            {
                float w = Screen.width;
                float h = Screen.height;
                return new Rect(m_rect.x * w, m_rect.y * h, m_rect.width * w, m_rect.height * h);
            }
        }

        public Matrix4x4 projectionMatrix
        {
            // Built afresh on each read from the fields and has no setter, unlike Unity, where an
            // assigned projection matrix replaces the computed one until it is reset.
            get
            {
                if (m_orthographic)
                {
                    float top = m_orthographicSize;
                    float right = m_orthographicSize * aspect;
                    return Matrix4x4.Ortho(-right, right, -top, top, m_nearClipPlane, m_farClipPlane);
                }
                return Matrix4x4.Perspective(m_fieldOfView, aspect, m_nearClipPlane, m_farClipPlane);
            }
        }

        // Camera space looks down -Z; the camera transform's scale is ignored, as in Unity.
        public Matrix4x4 worldToCameraMatrix
        {
            // Only derived from the transform here; Unity also lets this matrix be assigned.
            get
            {
                Matrix4x4 flipZ = Matrix4x4.identity;
                flipZ.m22 = -1f;
                return flipZ * CameraToWorldNoFlip().inverse;
            }
        }

        private Matrix4x4 CameraToWorldNoFlip()
        {
            return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
        }

        private Matrix4x4 CameraToWorld()
        {
            Matrix4x4 flipZ = Matrix4x4.identity;
            flipZ.m22 = -1f;
            return CameraToWorldNoFlip() * flipZ;
        }

        // Viewport (0..1, origin bottom-left), z = distance in front of the camera along its forward axis.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = worldToCameraMatrix.MultiplyPoint(position);
            Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
            float w = clip.w;
            if (Math.Abs(w) < 1e-12f)
            {
                w = 1e-12f;
            }
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 near;
            Vector3 far;
            ViewportLine(position.x, position.y, out near, out far);
            float dz = far.z - near.z;
            float t = Math.Abs(dz) < 1e-12f ? 0f : (-position.z - near.z) / dz;
            Vector3 c = near + (far - near) * t;
            return CameraToWorld().MultiplyPoint(c);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect pixels = pixelRect;
            return new Vector3(
                pixels.width != 0f ? (position.x - pixels.x) / pixels.width : 0f,
                pixels.height != 0f ? (position.y - pixels.y) / pixels.height : 0f,
                position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect pixels = pixelRect;
            return new Vector3(pixels.x + position.x * pixels.width, pixels.y + position.y * pixels.height, position.z);
        }

        // The ray starts on the near plane; perspective rays fan out from the camera, orthographic ones run along forward.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near;
            Vector3 far;
            ViewportLine(position.x, position.y, out near, out far);
            Matrix4x4 toWorld = CameraToWorld();
            Vector3 origin = toWorld.MultiplyPoint(near);
            Vector3 direction = toWorld.MultiplyPoint(far) - origin;
            return new Ray(origin, direction.normalized);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        // Camera-space points on the near and far planes that project to the viewport point.
        private void ViewportLine(float vx, float vy, out Vector3 near, out Vector3 far)
        {
            Matrix4x4 inverse = projectionMatrix.inverse;
            float nx = vx * 2f - 1f;
            float ny = vy * 2f - 1f;
            near = Unproject(inverse, nx, ny, -1f);
            far = Unproject(inverse, nx, ny, 1f);
        }

        private static Vector3 Unproject(Matrix4x4 inverseProjection, float x, float y, float z)
        {
            Vector4 v = inverseProjection * new Vector4(x, y, z, 1f);
            float w = Math.Abs(v.w) < 1e-12f ? 1e-12f : v.w;
            return new Vector3(v.x / w, v.y / w, v.z / w);
        }

        /// <summary>
        /// Renders nothing and always gives false, the result Unity gives only when rendering
        /// fails.
        /// </summary>
        public bool RenderToCubemap(Cubemap cubemap)
        {
            return false;
        }
    }
}
