/*
 * Animates one cube of the player tower, or a ghost cube, inside its slot transform. The tower
 * controller calls MeshUpdate with a delta each step. That advances a state machine (Sleep,
 * AlignToCenter, JumpUp then JumpDown, FallDown) which writes the cached local position. A run bob
 * is applied on top for slots whose sibling index is at most runningCubesCount. Every jump or fall
 * ends by aligning back to the slot center, then sleeping. Ghost cubes hover and count down a
 * lifetime in MeshUpdate, then ask the controller to remove them and shrink away. Other cubes turn
 * toward the tower's base body until they are placed in a slot.
 */
using System.Collections;
using Assets.Scripts.Level;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Player
{
    public class CubeMeshHelper : MonoBehaviour
    {
        /// <summary>
        /// These lengths bound a random normalizedTime passed to Animator.Play, which staggers
        /// cubes across the animation cycle.
        /// </summary>
        private const float idleAnimationLength = 5f;
        private const float balancingAnimationLength = 1.8f;
        private const float walkAnimationLength = 1.2f;

        public enum AnimatorState
        {
            Idle,
            Walk,
            Balancing,
            Stop
        }

        public enum MeshState
        {
            Sleep,
            AlignToCenter,
            JumpUp,
            JumpDown,
            FallDown
        }

        private readonly Vector3 vectorZero = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// Serves as the jump apex offset and also as the up axis for LookAt and the hover spin.
        /// </summary>
        private readonly Vector3 vectorUp = new Vector3(0, 0.3f, 0);
        private readonly Vector3 vectorOne = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// PingPong makes evaluation past the last key bounce back and forth, so the run bob
        /// repeats for as long as runningElapsed grows.
        /// </summary>
        private readonly AnimationCurve modifiedRunningCurve = new AnimationCurve {postWrapMode = WrapMode.PingPong};
        private readonly Quaternion identityRotation = Quaternion.identity;

        public bool ghost;
        public float ghostLifeTime;
        private float ghostLifeTimeElapsed;
        
        [SerializeField] private GhostParticlesEffect ghostParticlesEffectPrefab;
        [HideInInspector] public GhostParticlesEffect ghostParticlesEffect;

        private AnimationCurve runningCurve;
        private int runningCubesCount;
        private float runShakePower;

        private AnimationCurve jumpUpCurve;
        private AnimationCurve fallDownCurve;
        private float jumpSpeed;

        private SkinsPool skinsPool;
        private AnimationCurve alignCurve;
        /// <summary>
        /// Starting at 2 matters because Run uses this value as a Mathf.Lerp weight, which is
        /// clamped to 1. The bob therefore applies in full until an alignment resets it to 0.
        /// </summary>
        private float alignCenterElapsed = 2;
        private MeshState state;
        private Transform transform;
        private Transform meshTransform;
        private Renderer meshRenderer;
        private Animator animator;
        private bool facingToPlayer = true;
        private int idle;
        private int walkAnimation;
        private int balancingAnimation;

        private float airDelay;
        private float jumpElasped;
        private float jumpUpTime;
        private float fallDownTime;
        private float runningElapsed;
        private Vector3 startFallFrom;
        private Vector3 startJumpFrom;
        private bool running;
        private Vector3 position;
        /// <summary>
        /// Sibling index of the parent slot. Lower indices bob harder in ModifyRunCurve.
        /// </summary>
        private int slotSiblingIndex = 1;
        private PlayerTowerController playerTowerController;
        private Transform playerTower;

        private readonly WaitForSeconds runningPause = new WaitForSeconds(0.2f);
        private readonly WaitForSeconds startDelay = new WaitForSeconds(0.5f);

        private void Awake()
        {
            transform = base.transform;
            meshRenderer = GetComponentInChildren<Renderer>();
            meshTransform = meshRenderer.transform;
            animator = GetComponent<Animator>();
            
            walkAnimation = Animator.StringToHash("Walk");
            balancingAnimation = Animator.StringToHash("Balancing");
            idle = Animator.StringToHash("Idle");

            playerTowerController = Singleton<PlayerTowerController>.Instance;
            playerTower = playerTowerController.GetBaseBody().transform;
            
            InitMoveCurves();
            // Must follow InitMoveCurves, because the running check reads runningCubesCount.
            DefineNextState();

            if (ghost)
            {
                ghostParticlesEffect = Instantiate(ghostParticlesEffectPrefab);
                ghostParticlesEffect.transform.SetParent(transform);
                ghostParticlesEffect.transform.localPosition = new Vector3(-0.15f, 0.25f, 0.25f);
            }
        }

        private void InitMoveCurves()
        {
            alignCurve = Singleton<LevelMover>.Instance.onLevelDownCurve;
            skinsPool = Singleton<SkinsPool>.Instance;
            runningCurve = skinsPool.skinsContainer.runningCurve;
            fallDownCurve = skinsPool.skinsContainer.fallDownCurve;
            jumpUpCurve = skinsPool.skinsContainer.jumpUpCurve;
            runningCubesCount = skinsPool.skinsContainer.runningCubesCount;
            runShakePower = skinsPool.skinsContainer.runShakePower;
            jumpSpeed = skinsPool.skinsContainer.jumpSpeed;

            // The time of the last key is taken as the curve's duration. A jump or fall phase ends
            // when jumpElasped reaches it.
            jumpUpTime = jumpUpCurve.keys[jumpUpCurve.keys.Length - 1].time;
            fallDownTime = fallDownCurve.keys[fallDownCurve.keys.Length - 1].time;
        }

        private void OnEnable()
        {
            if (ghost)
            {
                // The countdown restarts on every enable, so a pooled ghost gets a full lifetime
                // each time it is reused.
                ghostLifeTimeElapsed = ghostLifeTime;
                
                StartCoroutine(GhostSpawnEffect(true));
                StartCoroutine(Levitate());
            }
            else
            {
                StartCoroutine(FaceToPlayer());
            }

            // Undoes a Stop, which freezes the animator by setting its speed to 0.
            animator.speed = 1;
            SetAnimation(AnimatorState.Idle);
        }

        public void SetAnimation(AnimatorState animatorState)
        {
            switch (animatorState)
            {
                case AnimatorState.Idle:
                    animator.Play(idle,0,Random.Range(0,idleAnimationLength));
                    break;
                case AnimatorState.Walk:
                    animator.Play(walkAnimation,0,Random.Range(0,walkAnimationLength));
                    break;
                case AnimatorState.Balancing:
                    animator.Play(balancingAnimation,0,Random.Range(0,balancingAnimationLength));
                    break;
                case AnimatorState.Stop:
                    // Only Stop changes the speed. The other states leave it as it is, which is
                    // why Revive and OnEnable set it back to 1.
                    animator.speed = 0;
                    break;
                    
            }
            
        }

        public void Revive()
        {
            animator.speed = 1;
        }

        public void SetVisible(bool visible)
        {
            meshRenderer.enabled = visible;
        }

        public void ChangeSlot(Transform newParent)
        {
            facingToPlayer = false;
            transform.SetParent(newParent);
            // The cached position is what MeshUpdate writes back every step, so it has to match
            // the new slot.
            position = transform.localPosition;
            CheckIsStartToRunning();
        }
        
        public void ChangeSlot(Transform newParent, Vector3 position)
        {
            facingToPlayer = false;
            transform.SetParent(newParent);
            // Places the cube at a world point first, then stores the resulting local offset under
            // the new parent.
            transform.position = position;
            this.position = transform.localPosition;
            
            CheckIsStartToRunning();
        }

        public void StartJump(float airDelay)
        {
            this.airDelay = airDelay;
            // The rise starts from the current offset, and airDelay holds it in place until the
            // delay counts down.
            startJumpFrom = position;
            jumpElasped = 0f;
            state = MeshState.JumpUp;
        }

        public void StartFall()
        {
            startFallFrom = position;
            jumpElasped = 0f;
            state = MeshState.FallDown;
        }

        public void AlignToCenter()
        {
            if (running)
            {
                // The bob is paused for 0.2 s, and CheckIsStartToRunning then decides again
                // whether this slot should run.
                StartCoroutine(PauseRunning());
            }
            
            // Resetting to 0 also makes the run bob's lerp weight 0, so the bob fades back in as
            // the alignment progresses.
            alignCenterElapsed = 0;
            state = MeshState.AlignToCenter;
        }

        public void StartRun()
        {
            ModifyRunCurve();
            runningElapsed = 0;
            running = true;
        }

        public void Sleep()
        {
            state = MeshState.Sleep;
            position = vectorZero;
            transform.localPosition = position;
            transform.localRotation = identityRotation;
        }

        private IEnumerator PauseRunning()
        {
            running = false;
            yield return runningPause;
            CheckIsStartToRunning();
        }

        public void FaceToPlayer(bool newFaceToPlayer)
        {
            facingToPlayer = newFaceToPlayer;
        }
        
        private IEnumerator FaceToPlayer()
        {
            facingToPlayer = true;
            yield return startDelay;
            
            // The loop ends when ChangeSlot or FaceToPlayer(false) clears the flag.
            while (facingToPlayer)
            {
                var targetPos = playerTower.position;
                // Flattening the target's y limits the turn to yaw.
                targetPos.y = transform.position.y;

                transform.LookAt(targetPos, vectorUp);
                yield return null;
            }
        }
        
        private IEnumerator Levitate()
        {
            meshTransform.localPosition = vectorZero;
            facingToPlayer = true;
            yield return startDelay;
          
            var tempPos = meshTransform.localPosition;
            var t = 0f;
            while (facingToPlayer)
            {
                t+=Time.deltaTime * 6f;
                // sin ranges from -1 to 1, giving a height of 0.4 to 0.6. The same value is also
                // used as degrees per frame for the spin.
                var sinT = (Mathf.Sin( t)+1f)*.1f+0.4f;
                tempPos.y = sinT;
                meshTransform.localPosition = tempPos;

                meshTransform.Rotate(vectorUp,sinT);
                yield return null;
            }
            
            // Runs once the hover stops, returning the mesh to its rest offset and full scale.
            meshTransform.localPosition = vectorZero;
            meshTransform.localScale = vectorOne;
        }

        private IEnumerator GhostSpawnEffect(bool appear)
        {
            Vector3 from;
            Vector3 to;

            if (appear)
            {
                from = vectorZero;
                to = vectorOne;
            }
            else
            {
                from = vectorOne;
                to = vectorZero;
            }
            
            var t = 0f;
            while (t < 1)
            {
                meshTransform.localScale = Vector3.Lerp(from , to, t);
                yield return null;
                // At 8 per second, the scale change takes about 1/8 s.
                t+=Time.deltaTime * 8;
            }

            meshTransform.localScale = to;
        }

        public void MeshUpdate(float deltaTime)
        {
            if (ghost)
            {
                ghostLifeTimeElapsed -= deltaTime;
                // Once the lifetime runs out, the ghost reports its slot position for removal,
                // plays the lost effect and starts shrinking. It returns before any position
                // update.
                if (ghostLifeTimeElapsed < 0)
                {
                    playerTowerController.RemoveGhost(transform.localPosition);
                    ghostParticlesEffect.PlayLostEffect();
                    StartCoroutine(GhostSpawnEffect(false));
                    return;
                }
            }
            
            if (running)
                Run(deltaTime);

            switch (state)
            {
                case MeshState.Sleep:
                    break;
                case MeshState.AlignToCenter:
                    AlignToCenter(deltaTime);
                    break;
                case MeshState.JumpUp:
                    JumpUp(deltaTime);
                    break;
                case MeshState.JumpDown:
                    JumpDown(deltaTime);
                    break;
                case MeshState.FallDown:
                    FallDown(deltaTime);
                    break;
            }

            // The position is applied after every state, including Sleep, so any change made
            // outside the states takes effect here.
            transform.localPosition = position;
        }

        private void DefineNextState()
        {
            CheckIsStartToRunning();
            state = MeshState.Sleep;
        }

        private void CheckIsStartToRunning()
        {
            // Without a parent there is no slot index, and ModifyRunCurve would read the parent's
            // index.
            if (transform.parent == null)
            {
                running = false;
                return;
            }

            slotSiblingIndex = transform.parent.GetSiblingIndex();
            // For example, with runningCubesCount set to 3, slots at sibling indices 0 to 3 bob
            // and the rest stay still.
            if (slotSiblingIndex <= runningCubesCount)
                StartRun();
            else
                running = false;
        }

        private void Run(float deltaTime)
        {
            runningElapsed += deltaTime;
            // The lerp weight is alignCenterElapsed clamped to 1, so the bob blends in during an
            // alignment.
            position.y = Mathf.Lerp(position.y,modifiedRunningCurve.Evaluate(runningElapsed),alignCenterElapsed);
        }

        private void ModifyRunCurve()
        {
            var keys = runningCurve.keys;
            // AnimationCurve.keys returns a copy, so the shared curve stays unchanged and every
            // call starts from the original values. For example, with a count of 3, index 1 and a
            // power of 0.05, the second key rises by 0.1. The curve needs at least two keys.
            keys[1].value += ((runningCubesCount - transform.parent.GetSiblingIndex()) * runShakePower);
            modifiedRunningCurve.keys = keys;
        }

        private void AlignToCenter(float deltaTime)
        {
            if (alignCenterElapsed >= 1)
            {
                DefineNextState();
                return;
            }

            // Time advances faster when the level moves faster. For example, with dt 0.02,
            // forwardSpeed 10 and changeHeightSpeed 0.5, it grows by 0.02 + 0.1 = 0.12 per step.
            alignCenterElapsed += deltaTime + deltaTime * LevelMover.forwardSpeed * LevelMover.changeHeightSpeed;
            var t = alignCurve.Evaluate(alignCenterElapsed);
            // Each step scales the current offset by the curve value, so repeated steps pull the
            // cube toward the slot center instead of following a fixed path.
            position = Vector3.Lerp(vectorZero, position, t);

            if (running)
            {
                position.y = Mathf.Lerp(position.y,modifiedRunningCurve.Evaluate(runningElapsed),alignCenterElapsed);    
            }

            // The rotation eases toward identity in the same repeated way as the position.
            transform.localRotation = Quaternion.Lerp(identityRotation, transform.localRotation, t);
        }

        private void JumpUp(float deltaTime)
        {
            airDelay -= deltaTime;
            if (airDelay > 0)
                return;

            jumpElasped += deltaTime * jumpSpeed;
            position = Vector3.Lerp(startJumpFrom, vectorUp, jumpUpCurve.Evaluate(jumpElasped));

            if (jumpElasped >= jumpUpTime)
            {
                jumpElasped = 0;
                // The down phase restarts its own timer from the apex.
                state = MeshState.JumpDown;
            }
        }

        private void JumpDown(float deltaTime)
        {
            jumpElasped += deltaTime * jumpSpeed;
            // The curve value picks a point between the slot center (0) and the apex (1).
            position = Vector3.Lerp(vectorZero, vectorUp, fallDownCurve.Evaluate(jumpElasped));

            if (jumpElasped >= fallDownTime)
                AlignToCenter();
        }

        private void FallDown(float deltaTime)
        {
            jumpElasped += deltaTime * jumpSpeed;
            // A fall starts from wherever the cube was when StartFall was called, not from the
            // apex.
            position = Vector3.Lerp(vectorZero, startFallFrom, fallDownCurve.Evaluate(jumpElasped));

            if (jumpElasped >= fallDownTime)
                AlignToCenter();
        }

        public void SetMaterial(Material newMaterial, bool hideShadow)
        {
            meshRenderer.shadowCastingMode =
                hideShadow ? UnityEngine.Rendering.ShadowCastingMode.Off : UnityEngine.Rendering.ShadowCastingMode.On;
            
            // Ghosts keep their own material, but the shadow setting above still applies to them.
            if(ghost)
                return;
            
            meshRenderer.sharedMaterial = newMaterial;
        }

        public float GetGhostTimeElapsed()
        {
            // Holds the remaining lifetime, which MeshUpdate counts down to below zero.
            return ghostLifeTimeElapsed;
        }

        public void SetGhostTimeElapsed(float newValue)
        {
            ghostLifeTimeElapsed = newValue;
        }
    }
}
