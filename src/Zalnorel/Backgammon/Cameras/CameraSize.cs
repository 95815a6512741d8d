/*
 * Fits a 16:9 view horizontally on narrower screens by enlarging the orthographic size or the
 * vertical field of view once at Start, then raises OnCameraResized. Screens wider than 16:9 are
 * clamped to 16:9, so the authored size is kept.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Zalnorel.Backgammon.Cameras
{
    [RequireComponent(typeof(Camera))]

    public class CameraSize : MonoBehaviour
    {
        public UnityEvent OnCameraResized;

        private Camera _camera;
        private float _originalCameraSize;
        private float _originalCameraFoV;
        private float _originalAspect = 16f / 9f;

        private void Awake() {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            _camera = GetComponent<Camera>();
            
            if(_camera.orthographic) {
                _originalCameraSize = _camera.orthographicSize;
            } else {
                float vFoVInRads = _camera.fieldOfView * Mathf.Deg2Rad;
                float halfFoV = Mathf.Tan(vFoVInRads * 0.5f);
                // Converts the authored vertical angle to the horizontal angle it covers at 16:9;
                // for example, 60° vertical gives about 91.5° horizontal.
                _originalCameraFoV = Mathf.Atan(halfFoV * _originalAspect) * 2.0f * Mathf.Rad2Deg;
            }
        }

        private void Start() {
           ResizeCamera();
        }

        private void ResizeCamera() {
            if(_camera.orthographic) {
                ConfigOrthographicCameraSize();
            } else {
                ConfigPerspectiveCameraSize();
            }
            OnCameraResized.Invoke();
        }

        private void ConfigOrthographicCameraSize() {
            float clampedAspect = Mathf.Min(_originalAspect, (float)Screen.width / Screen.height);
            // Example: a size of 5 on a 4:3 screen becomes 5 × 1.778 / 1.333 ≈ 6.67, showing the
            // same width as at 16:9.
            _camera.orthographicSize = _originalCameraSize * (_originalAspect / clampedAspect);
        }

        private void ConfigPerspectiveCameraSize() {
            float clampedAspect = Mathf.Min(_originalAspect, _camera.aspect);
            // Recovers the vertical angle from the stored horizontal one at the clamped aspect;
            // 91.5° at 4:3 gives about 75°.
            _camera.fieldOfView = 2 * Mathf.Atan(Mathf.Tan(_originalCameraFoV * Mathf.Deg2Rad * 0.5f) / clampedAspect) * Mathf.Rad2Deg;
        }
    }
}
