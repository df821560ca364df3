// Stand-in for the engine (UnityEngine): cameras. They keep their settings and do the projection maths
// (world <-> viewport <-> screen, perspective or orthographic) from their transform; nothing is rendered.
using System;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }

    public class Camera : Behaviour
    {
        private static bool Working(Camera c) { return c.enabled && c.gameObject.activeInHierarchy; }

        /// <summary>The first working camera whose object is tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>()) if (Working(c) && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>The camera rendering now: none, as nothing renders.</summary>
        public static Camera current { get { return null; } }

        public static Camera[] allCameras
        {
            get { return Array.FindAll(FindObjectsOfType<Camera>(), Working); }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public bool hdr { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public DepthTextureMode depthTextureMode { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public RenderingPath actualRenderingPath { get { return renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : renderingPath; } }

        /// <summary>The part of the screen drawn to, from 0 to 1 on each side.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
            }
            set
            {
                rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
            }
        }

        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }

        private float m_Aspect = -1f;

        /// <summary>Width over height of the pixel rect, unless set.</summary>
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { m_Aspect = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
                float h = orthographicSize, w = h * aspect;
                return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
            }
        }

        /// <summary>View space to world: the view looks down -z (the engine's convention).</summary>
        public Matrix4x4 cameraToWorldMatrix
        {
            get { return Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, 1f)) * Matrix4x4.Scale(new Vector3(1f, 1f, -1f)); }
        }

        // The camera's own frame: x right, y up, z forward, unscaled.
        private Vector3 ToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        private Vector3 ToWorld(Vector3 local) { return transform.position + transform.rotation * local; }

        private void HalfExtents(float depth, out float hw, out float hh)
        {
            if (orthographic) hh = orthographicSize;
            else hh = depth * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            hw = hh * aspect;
        }

        /// <summary>x and y from 0 to 1 across the camera's view, z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = ToLocal(position);
            float hw, hh;
            HalfExtents(orthographic ? 1f : l.z, out hw, out hh);
            if (hw == 0f || hh == 0f) return new Vector3(0.5f, 0.5f, l.z);
            return new Vector3(0.5f + 0.5f * l.x / hw, 0.5f + 0.5f * l.y / hh, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hw, hh;
            HalfExtents(orthographic ? 1f : position.z, out hw, out hh);
            return ToWorld(new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z));
        }

        private Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        private Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        /// <summary>x and y in pixels from the bottom left, z the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        /// <summary>From the near plane through the screen point.</summary>
        private Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        /// <summary>Nothing renders, so no cube map is made.</summary>
        public bool RenderToCubemap(RenderTexture cubemap, int faceMask) { return false; }
        public bool RenderToCubemap(Cubemap cubemap, int faceMask) { return false; }
    }
}
