using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    /// <summary>
    /// Automatically sets the audio listener position to the 2-dimensional viewport taking into account the camera position and anchor.
    /// This places an "audio scene" in 3-dimensional space using the 2-dimensional viewport.
    /// </summary>
    public class CameraRemoteAudioListener : MonoBehaviour
    {
        /// <summary>
        /// Audio listener to place at the intersection of the camera view with the y zero plane.
        /// </summary>
        [Header("References")]
        [SerializeField]
        private AudioListener _audioListener;

        /// <summary>
        /// Camera to calculate  intersection with the y zero plane and place the audio listener.
        /// </summary>
        [SerializeField]
        private Camera _camera;

        /// <summary>
        /// Y zero plane in the world to raycast the viewport at.
        /// </summary>
        private Plane _plane;

        /// <summary>
        /// Called on the frame when a script is enabled just before any of the Update methods are called for the first time.
        /// </summary>
        protected void Start()
        {
            _plane = new Plane(Vector3.up, Vector3.zero);
        }

        /// <summary>
        /// Called every frame.
        /// </summary>
        protected void Update()
        {
            // With a reference unassigned the listener keeps its last position.
            if (_camera != null && _audioListener != null)
            {
                // Viewport coordinates run from 0 to 1, so (0.5, 0.5) is the centre of the view at
                // any resolution.
                Vector3 position = RaycastViewportPoint(Vector2.one * 0.5f);
                RepositionListener(position);
            }
        }

        /// <summary>
        /// Repositions the listener.
        /// </summary>
        /// <param name="position">Position.</param>
        protected void RepositionListener(Vector3 position)
        {
            _audioListener.transform.position = position;
        }

        /// <summary>
        /// Raycast the camera to the plane to find the world position of the screen point, returning zero for no luck.
        /// </summary>
        /// <returns>The viewport point.</returns>
        /// <param name="screenPoint">Screen point.</param>
        protected Vector3 RaycastScreenPoint(Vector2 screenPoint)
        {
            // Takes pixel coordinates; a screen of 1920x1080 has its centre at (960, 540).
            Ray ray = _camera.ScreenPointToRay(screenPoint);
            float distance = 0f;
            if (_plane.Raycast(ray, out distance) == true)
            {
                return ray.GetPoint(distance);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Raycast the camera to the plane to find the world position to the normalized viewport point, returning zero for no luck.
        /// </summary>
        /// <returns>The viewport point.</returns>
        /// <param name="viewportPoint">Viewport point.</param>
        protected Vector3 RaycastViewportPoint(Vector2 viewportPoint)
        {
            Ray ray = _camera.ViewportPointToRay(viewportPoint);
            float distance = 0f;
            // Raycast is false when the ray is parallel to the plane or points away from it, for
            // example a view aimed above the horizon. The listener then falls back to the world
            // origin.
            if (_plane.Raycast(ray, out distance) == true)
            {
                return ray.GetPoint(distance);
            }
            return Vector3.zero;
        }

        protected void OnDrawGizmosSelected()
        {
            if (_audioListener != null && _camera != null)
            {
                // Gizmo drawing also runs in the editor, where Start has not been called, so the
                // plane is rebuilt here; without it the default plane has no usable normal. This
                // also moves the listener while editing.
                _plane = new Plane(Vector3.up, Vector3.zero);

                Vector3 pos = RaycastViewportPoint(new Vector2(0.5f, 0.5f));
                RepositionListener(pos);

                Gizmos.color = Color.green;
                Gizmos.DrawWireCube(_audioListener.transform.position, Vector3.one * 0.25f);

                // Any corner that misses the plane is drawn at the origin, which bends the
                // outline.
                Vector3 tl = RaycastViewportPoint(new Vector2(0f, 1f));
                Vector3 tr = RaycastViewportPoint(new Vector2(1f, 1f));
                Vector3 br = RaycastViewportPoint(new Vector2(1f, 0f));
                Vector3 bl = RaycastViewportPoint(new Vector2(0f, 0f));

                Gizmos.color = Color.red;
                Gizmos.DrawLine(tl, tr);
                Gizmos.DrawLine(tr, br);
                Gizmos.DrawLine(br, bl);
                Gizmos.DrawLine(bl, tl);
            }
        }
    }
}
