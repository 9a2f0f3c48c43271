/*
 * Keeps the camera at a fixed x and z and eases its height between two levels set up at start.
 * Start measures the camera's vertical offset from the LevelMover and stores the start position.
 * Update then drives the height along onLevelDownCurve from offset − 1 up to offset.
 * OnHeightChanged restarts that curve from zero, and every restart event snaps the camera back to
 * its start position.
 */
using Assets.Scripts.Level;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class CameraFollow : Singleton<CameraFollow>
    {
        public AnimationCurve onLevelDownCurve;

        private Transform transform;
        private Vector3 position;
        private Vector3 initPosition;
        private float offset;

        private LevelMover levelMover;
        private Transform levelMoverTransform;

        private float cameraHeightChangeElapsed;

        private void Start()
        {
            transform = base.transform;
            levelMover = Singleton<LevelMover>.Instance;
            levelMoverTransform = levelMover.transform;
            // Measured once, so later movement of the LevelMover does not change it; Update uses
            // it as an absolute height, not as a distance kept from the mover.
            offset = transform.position.y - levelMoverTransform.position.y;

            initPosition = transform.position;
            EventsManager.OnRestart += OnRestart;

            OnRestart();
        }

        private void OnDisable()
        {
            EventsManager.OnRestart -= OnRestart;
        }

        private void OnRestart()
        {
            position = initPosition;
            transform.position = position;
            // Starting at 2 evaluates the curve at 2 rather than 0, so the curve's start is not
            // replayed after a restart.
            cameraHeightChangeElapsed = 2f;
        }

        public void OnHeightChanged()
        {
            cameraHeightChangeElapsed = 0f;
        }

        private void Update()
        {
            // Time runs faster as forward speed grows, by a factor of 1 + forwardSpeed ×
            // changeHeightSpeed per second.
            cameraHeightChangeElapsed += Time.deltaTime + Time.deltaTime * LevelMover.forwardSpeed * LevelMover.changeHeightSpeed;
            // If the curve goes from 0 to 1, the height rises from offset − 1 to offset after each
            // OnHeightChanged call.
            position.y = Mathf.Lerp(offset - 1f, offset, onLevelDownCurve.Evaluate(cameraHeightChangeElapsed));
            transform.position = position;
        }
    }
}
