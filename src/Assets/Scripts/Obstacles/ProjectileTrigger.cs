/*
 * Moves a spinning projectile along negative z, plays its sound a quarter second after it appears,
 * and reports a hit to the player tower on contact. It recycles itself on contact or after five
 * seconds of flight.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class ProjectileTrigger : MonoBehaviour, ITriggeredByPlayer
    {
        /// <summary>
        /// Units per second; the default 0 leaves the projectile still, while 6, for example,
        /// carries it 30 units over its five-second life.
        /// </summary>
        [SerializeField] private float flySpeed = 0f;
        private Vector3 forward = new Vector3(0, 0, 1);
        private Vector3 position;

        private int trapBulletSound = SoundManager.ClipNameToId("Trap_Bullet");
        private readonly WaitForSeconds soundDelay = new WaitForSeconds(0.25f);

        private float elapsed;

        private Transform meshTransform;

        private void Awake()
        {
            // The first child is the visible mesh that spins, so the parent's straight motion is
            // not rotated.
            meshTransform = transform.GetChild(0);
        }

        private void OnEnable()
        {
            PlayerMapLinker.playerPositionListeners.Add(this);
            StartCoroutine(PlaySoundDelayed());
            elapsed = 0f;
        }

        private IEnumerator PlaySoundDelayed()
        {
            yield return soundDelay;
            SoundManager.Play(trapBulletSound);
        }

        private void FixedUpdate()
        {
            // Inside FixedUpdate this reads the fixed time step, so elapsed counts physics time.
            var time = Time.deltaTime;
            elapsed += time;

            position = transform.localPosition;
            position.z -= time * flySpeed;
            transform.localPosition = position;

            meshTransform.Rotate(forward, time * 300);

            if (elapsed > 5f)
            {
                gameObject.Recycle();
            }
        }

        public void OnPlayerEnter()
        {
            // Reported point is the parent's local position plus this object's local height.
            var position = transform.parent.localPosition;
            position.y += transform.localPosition.y;

            Singleton<PlayerTowerController>.Instance.OnRollingObstacleHit(position);
            PlayerTowerController.lastObstacle = ObstacleType.Trap;
            gameObject.Recycle();
        }

        public Transform GetTransform()
        {
            return transform;
        }
    }
}
