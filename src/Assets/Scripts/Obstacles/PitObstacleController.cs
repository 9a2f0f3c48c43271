/*
 * Animates a ground pit as the player approaches and lets it be filled back in. SetParameters
 * gives the pit a theme mesh and, for the active pit, subscribes to player movement;
 * OnPlayerMovedForward then starts shaking below 20 units of world z and falling below 10. BuryPit
 * swaps in a filled mesh and shadow material, and once within 10 units StartBury cancels running
 * animations and raises the ground back to its start height. OnEnable handles pooled reuse by
 * resetting the flags, recording the start position and restoring the original material and color.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class PitObstacleController : MonoBehaviour, ITriggeredByPlayer
    {
        /// <summary>
        /// Thresholds on this pit's world z: below 20 it shakes, below 10 it falls and any pending
        /// bury starts.
        /// </summary>
        private const float PlayerSeeDistance = 20f;
        private const float PlayerNearDistance = 10f;
        [SerializeField] private AnimationCurve fallCurve;
        [SerializeField] private AnimationCurve fadeCurve;
        [SerializeField] private Material groundWithShadow; // material, that should be applied after bury animation
        [SerializeField] private MeshRenderer pitGroundRenderer;
        [SerializeField] private MeshFilter pitGroundMeshFilter;
        [SerializeField] private float fallSpeed = 1.3f;

        private ChunkMap chunkMap;

        private bool triggered;
        private bool buried;
        private bool buriningStarted;

        /// <summary>
        /// True only for the pit chosen to animate; cleared once burying starts, so shaking and
        /// falling cannot begin afterwards.
        /// </summary>
        private bool active;

        private bool startedShaking;
        private bool startedToFall;

        private Transform transform;
        private Vector3 initPosition;
        private EmitHelper.ParticlesWrapper particlesWrapper;
        private StageDataWithMesh themeStageData;

        /// <summary>
        /// Per-renderer material taken in Awake; Fall fades its color, and RecycleMesh puts it back
        /// after BuryPit replaced it.
        /// </summary>
        private Material currentMeshMaterial;
        private Color defaultColor;
        private Color invisibleColor;

        private int colorProperty;
        private ShovelEffectHelper shovelEffectHelper;
        /// <summary>
        /// Set when a Cube6 ground was buried using a Cube3 mesh, so ReturnToPlace swaps Cube6 back
        /// in at the end.
        /// </summary>
        private bool swapMeshToCube6;

        private void Awake()
        {
            transform = gameObject.transform;

            colorProperty = Shader.PropertyToID("_Color");
            // Reading Renderer.material gives this renderer its own copy, so color fades affect
            // only this pit.
            currentMeshMaterial = pitGroundRenderer.material;
            defaultColor = currentMeshMaterial.GetColor(colorProperty);

            invisibleColor = defaultColor;
            invisibleColor.a = 0;
        }

        public void SetParameters(bool active, ChunkMap chunkMap)
        {
            this.active = active;
            this.chunkMap = chunkMap;

            // this pit will animate first, so it should be updated when player moves
            if (active)
                EventsManager.OnPlayerMovedForward += OnPlayerMovedForward;

            themeStageData = ThemesLocator.GetCurrentStageData();
            // The active pit shows a Cube3 mesh; other pits take the mesh the chunk map picks for
            // their local position.
            pitGroundMeshFilter.mesh = active
                ? themeStageData.mesh.GetGroundMesh(GroundType.Cube3)
                : themeStageData.mesh.GetGroundMesh(chunkMap.DefineGroundMesh(transform.localPosition));
            
            pitGroundRenderer.SetPropertyBlock(themeStageData.textureProperty);
            
            // enabled - applying material's color end other stuff
            pitGroundRenderer.enabled = active;
        }

        public void OnPlayerEnter()
        {
            if (triggered)
                return;

            triggered = true;
            Singleton<PlayerTowerController>.Instance.OnPitFall(transform.position);
        }

        public void BuryPit(GroundType groundType)
        {
            if (buried)
                return;
            buried = true;
            
            // An active pit already subscribed in SetParameters; others subscribe here so
            // StartBury can run when the player gets near.
            if (!active)
                EventsManager.OnPlayerMovedForward += OnPlayerMovedForward;
            // Marking it triggered stops a later contact from dropping the player into a filled
            // pit.
            triggered = true;

            shovelEffectHelper = chunkMap.DefineGroundMeshForShovelBonus(transform.localPosition, groundType);

            if (groundType == GroundType.Cube6)
            {
                // because we have to return Cube3 mesh to this grounds and it would overlap the neighbor
                pitGroundMeshFilter.mesh = themeStageData.mesh.GetGroundMesh(GroundType.Cube3);
                swapMeshToCube6 = true;
            }
            else
            {
                swapMeshToCube6 = false;
                pitGroundMeshFilter.mesh = shovelEffectHelper.buriedObstacleMesh;
            }
            

            pitGroundRenderer.material = groundWithShadow;
            pitGroundRenderer.SetPropertyBlock(themeStageData.textureProperty);

            // Already close: the bury starts now instead of waiting for the next move event.
            if (transform.position.z < PlayerNearDistance)
                StartBury();
        }

        private void StartBury()
        {
            if (!buried)
                return;

            if (buriningStarted)
                return;

            buriningStarted = true;

            if (particlesWrapper != null)
                particlesWrapper.Stop();

            // Stops Shake and Fall so they do not fight ReturnToPlace over the position.
            StopAllCoroutines();
            pitGroundRenderer.enabled = true;
            // Passes active before it is cleared, so ReturnToPlace knows whether the pit may have
            // shaken or fallen.
            StartCoroutine(ReturnToPlace(active));
            
            active = false;
        }

        private void OnStartShaking()
        {
            if (!active)
                return;
            
            if (startedShaking)
                return;
            
            startedShaking = true;
            particlesWrapper = EmissionLocator.GetParticles();
            particlesWrapper.SetColor(themeStageData.pitParticlesColor);
            particlesWrapper.Play(transform);
            StartCoroutine(Shake());
        }

        private void OnStartFalling()
        {
            if (!active)
                return;
            
            if (startedToFall)
                return;
            
            startedToFall = true;
            StartCoroutine(Fall());
        }

        private IEnumerator Shake()
        {
            var offset = new Vector3(0, 0, 0);
            // Each frame lifts the pit by a random 0.01 to 0.08 and removes that offset on the
            // next frame, so it ends where it began; stops when play stops or falling begins.
            while (GameController.move && !startedToFall)
            {
                offset.y = Random.Range(0.01f, 0.08f);
                transform.localPosition += offset;
                yield return null;
                transform.localPosition -= offset;
            }
        }

        private IEnumerator ChangeMeshColor(Color targetColor, System.Action onComplete = null)
        {
            var currentColor = currentMeshMaterial.GetColor(colorProperty);
            for (var t = 0f; t < 1f; t += Time.deltaTime * 2)
            {
                currentMeshMaterial.SetColor(colorProperty, Color.Lerp(currentColor, targetColor, t));
                yield return null;
            }

            currentMeshMaterial.SetColor(colorProperty, targetColor);
            onComplete?.Invoke();
        }

        private IEnumerator Fall()
        {
            var position = transform.localPosition;
            var startPos = position.y;
            // Drops 5 units while fading to invisible, both shaped by curves; t rises by fallSpeed
            // per second, so the default 1.3 takes about 0.77 seconds.
            var targetPos = position.y - 5f;
            var currentColor = currentMeshMaterial.GetColor(colorProperty);
            
            for (var t = 0f; t < 1f; t += Time.deltaTime * fallSpeed)
            {
                currentMeshMaterial.SetColor(colorProperty,
                    Color.Lerp(currentColor, invisibleColor, fadeCurve.Evaluate(t)));
                position.y = Mathf.Lerp(startPos, targetPos, fallCurve.Evaluate(t));
                transform.localPosition = position;
                yield return null;
            }

            currentMeshMaterial.SetColor(colorProperty, invisibleColor);
            
            if(particlesWrapper !=null)
                particlesWrapper.Stop();
        }

        private IEnumerator ReturnToPlace(bool wasActive)
        {
            var position = transform.localPosition;
            // A pit that was active rises from wherever it shook or fell to; one that never moved
            // starts 2 units below its spot and rises into it.
            var startPos = wasActive ? position.y : position.y - 2;
            var targetPos = initPosition.y;
            
            // Four times the fall rate: about 0.19 seconds with the default fallSpeed of 1.3.
            for (var t = 0f; t < 1f; t += Time.deltaTime * fallSpeed * 4)
            {
                position.y = Mathf.Lerp(startPos, targetPos, fallCurve.Evaluate(t));
                transform.localPosition = position;
                yield return null;
            }
            
            // revert to the initial meshes and positions
            shovelEffectHelper.SetNewMeshToNeighbor();

            if (swapMeshToCube6)
            {
                pitGroundMeshFilter.mesh = themeStageData.mesh.GetGroundMesh(GroundType.Cube6);
            }
            
            position.y = targetPos;
            transform.localPosition = position;
        }

        private void OnEnable()
        {
            triggered = false;
            buried = false;
            buriningStarted = false;

            startedToFall = false;
            startedShaking = false;
            particlesWrapper = null;

            // Recorded on each enable because a pooled pit may sit elsewhere on reuse;
            // ReturnToPlace rises to this height.
            initPosition = transform.localPosition;

            RecycleMesh();
        }

        private void OnDisable()
        {
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
        }

        private void OnPlayerMovedForward(int playerZ)
        {
            // At 10 units StartBury runs after OnStartFalling, so for a buried pit its
            // StopAllCoroutines cancels a fall begun in the same call.
            if (transform.position.z < PlayerSeeDistance)
                OnStartShaking();
            if (transform.position.z < PlayerNearDistance)
            {
                OnStartFalling();
                StartBury();
            }
        }

        private void RecycleMesh()
        {
            // enabled - applying material's color end other stuff
            pitGroundRenderer.enabled = false;

            if (currentMeshMaterial == null)
                return;

            // Restores the material BuryPit replaced and the color Fall faded out.
            pitGroundRenderer.material = currentMeshMaterial;
            currentMeshMaterial.SetColor(colorProperty, defaultColor);
        }

        public Transform GetTransform()
        {
            return transform;
        }
    }
}
