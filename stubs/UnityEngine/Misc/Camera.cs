// Stand-in for the Unity engine's Camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Nothing is rendered, but the projection between world, viewport and screen is computed for real from the
    /// camera's transform, field of view (or orthographic size), viewport rect and the Screen size.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>Enabled cameras on active objects, lowest depth first.</summary>
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.activeInHierarchy)
                    {
                        cameras.Add(c);
                    }
                }
                // OrderBy is stable: cameras of equal depth stay in the order they were found.
                return cameras.OrderBy(c => c.depth).ToArray();
            }
        }

        /// <summary>Tags are not kept here, so the first of allCameras stands for the one tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = allCameras;
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        /// <summary>No render pass runs here, so the main camera stands for the camera being rendered.</summary>
        public static Camera current
        {
            get { return main; }
        }

        public float aspect
        {
            get
            {
                float h = rect.height * Screen.height;
                return h > 0f ? rect.width * Screen.width / h : 1f;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            float halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewport(position));
        }

        /// <summary>A ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 viewport = ScreenToViewport(position);
            viewport.z = nearClipPlane;
            Vector3 origin = ViewportToWorldPoint(viewport);
            if (orthographic)
            {
                return new Ray(origin, transform.rotation * Vector3.forward);
            }
            return new Ray(origin, origin - transform.position);
        }

        private Vector3 ScreenToViewport(Vector3 position)
        {
            return new Vector3((position.x / Screen.width - rect.x) / rect.width, (position.y / Screen.height - rect.y) / rect.height, position.z);
        }

        /// <summary>Half the height of the view at the given distance in front of the camera.</summary>
        private float HalfHeightAt(float distance)
        {
            if (orthographic)
            {
                return orthographicSize;
            }
            return distance * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
        }
    }
}
