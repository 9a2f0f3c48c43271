/*
 * Sets up a pooled obstacle whose child mesh rolls toward negative z and then drops out of sight.
 * On each player forward-move event, once the mesh's world z falls below 20, it starts rolling. It
 * rolls for the distance last given to RollUntil while spinning, then sinks 10 units along
 * fallCurve and recycles itself. Contact shrinks the mesh and reports the hit to the tower
 * controller. OnEnable resets scale, position and flags and subscribes again, so an object reused
 * from the pool starts fresh. RollUntil has to be called before rolling begins: with a distance of
 * zero or less the roll is skipped and the fall starts at once.
 */
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class RollingObstacle : MonoBehaviour, ITriggeredByPlayer
    {
        /// <summary>
        /// Compared against the mesh's world z, not against the playerZ the event passes in.
        /// </summary>
        private const float PlayerSeeDistance = 20f;

        private readonly Vector3 vectorOne = new Vector3(1f,1f,1f);
        private readonly Vector3 vectorZero = new Vector3(0f,0f,0f);
        private readonly Vector3 rotateAround = new Vector3(-1, 0, 0);

        [SerializeField] private float rollSpeed;
        [SerializeField] private AnimationCurve fallCurve;

        private Transform meshTransform;
        private bool triggered;
        private bool rolling;
        private float rollDistance;

        private int rollSound;

        private void Awake()
        {
            rollSound = SoundManager.ClipNameToId("Ball");
            meshTransform = transform.GetChild(0);
        }
        
        public void RollUntil(float rollDistance)
        {
            this.rollDistance = rollDistance;
        }

        private void StartRolling()
        {
            // Stops a second trigger from starting another Roll coroutine and playing the sound
            // again.
            if(rolling)
                return;
            
            rolling = true;
            SoundManager.Play(rollSound);
            
            StartCoroutine(Roll());
        }

        private IEnumerator Roll()
        {
            var position = meshTransform.localPosition;

            // Each frame moves rollSpeed * deltaTime and subtracts the same amount from what
            // remains. For example, with a speed of 10 and a 0.02 s frame, the mesh moves 0.2. The
            // last step can overshoot by up to one frame's move.
            while (rollDistance > 0)
            {
                var deltaMove = rollSpeed * Time.deltaTime;
                position.z -= deltaMove;
                meshTransform.localPosition = position;
                rollDistance -= deltaMove;

                // Spins at 300 degrees per second around local -x.
                meshTransform.Rotate(rotateAround, Time.deltaTime * 300, Space.Self);
                yield return null;
            }

            // The fall lerps 10 units down, with fallCurve mapping time to progress. Because the
            // test is t <= 1, it lasts about one second plus one frame.
            var fallPosition = position;
            fallPosition.y -= 10;
            float t = 0;
            while (t <= 1)
            {
                meshTransform.localPosition = Vector3.Lerp(position, fallPosition, fallCurve.Evaluate(t));
                yield return null;
                t += Time.deltaTime;
            }

            // Set before recycling so that contact during the fall or at its end has no effect.
            triggered = true;
            gameObject.Recycle();
        }

        private IEnumerator CollapseEffect()
        {
            var t = 0f;
            while (t < 1)
            {
                // Shrinks over about 1/6 s, since t grows by 6 per second. The assignment after
                // the loop forces an exact zero, because the last step stops short of 1.
                meshTransform.localScale = Vector3.Lerp(vectorOne, vectorZero, t);
                yield return null;
                t += Time.deltaTime * 6;
            }

            meshTransform.localScale = vectorZero;
        }

        private void OnEnable()
        {
            meshTransform.localScale = vectorOne;
            meshTransform.localPosition = vectorZero;
            triggered = false;
            rolling = false;

            PlayerMapLinker.playerPositionListeners.Add(this);
            EventsManager.OnPlayerMovedForward+=OnPlayerMovedForward;
        }

        private void OnDisable()
        {
            // Unsubscribing here means pooled objects that are disabled do not react to player
            // movement.
            EventsManager.OnPlayerMovedForward-=OnPlayerMovedForward;
        }

        private void OnPlayerMovedForward(int playerZ)
        {
            if (meshTransform.position.z < PlayerSeeDistance)
            {
                StartRolling();
                // After the first start, later forward-move events stop calling in. The rolling
                // guard would ignore them anyway.
                EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
            }
        }

        public void OnPlayerEnter()
        {
            if(triggered)
                return;
            
            triggered = true;
            StartCoroutine(CollapseEffect());
            // The hit point is the parent's local position raised by the mesh's current y offset.
            // A hit during the fall therefore reports the lowered height.
            var obstaclePosition = meshTransform.parent.localPosition;
            obstaclePosition.y += meshTransform.localPosition.y;
            Singleton<PlayerTowerController>.Instance.OnRollingObstacleHit(obstaclePosition);
            
            PlayerTowerController.lastObstacle = ObstacleType.RollingObstacle;
        }

        /// <summary>
        /// Returns the moving mesh rather than the root, because only the mesh rolls and falls.
        /// </summary>
        public Transform GetTransform()
        {
            return meshTransform;
        }
    }
}
