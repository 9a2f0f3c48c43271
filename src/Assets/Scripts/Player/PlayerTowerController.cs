/*
 * Keeps the player's tower as a list of pooled physics slots, index 0 at the bottom, each joined
 * to the slot above it by a hinge with zero limits. Each slot holds a cube mesh, and meshes move
 * between slots while the slot objects stay put. Collecting a cube or ghost adds a slot on top and
 * shifts every mesh up, so the new mesh ends in the bottom slot. Obstacle hits remove the bottom
 * mesh, shift meshes down and recycle the top slot. When the count reaches zero the lost cube is
 * remembered so Revive can restore it after a paused countdown and a blinking invincible period.
 * Sound effects share a small pool of sources whose pitch rises with tower height.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Level;
using Assets.Scripts.Core;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Sound;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Player
{
   public class PlayerTowerController : Singleton<PlayerTowerController>
   {
      /// <summary>
      /// Pairs one slot object's transform, rigidbody and hinge with the mesh it currently carries.
      /// </summary>
      private class TowerSlot
      {
         public Transform        transform;
         public Rigidbody        rigidBody;
         public HingeJoint       hingeJoint;
         public CubeMeshHelper   cubeMeshHelper;

         /// <summary>
         /// ChangeSlot hands the mesh this slot's transform; the overload below also passes a world
         /// position, which SpawnNewPlayerCube uses for a freshly collected cube.
         /// </summary>
         public void SetMesh(CubeMeshHelper cubeMesh)
         {
            cubeMeshHelper = cubeMesh;
            cubeMeshHelper.ChangeSlot(transform);
         }
         
         public void SetMesh(CubeMeshHelper cubeMesh, Vector3 position)
         {
            cubeMeshHelper = cubeMesh;
            cubeMeshHelper.ChangeSlot(transform, position);
         }
         
         /// <summary>
         /// Logs an error but still returns the null mesh.
         /// </summary>
         public CubeMeshHelper GetMesh()
         {
            if (cubeMeshHelper == null)
            {
               Debug.LogError("Mesh is empty");
            }
            return cubeMeshHelper;
         }

         public void RecycleMesh()
         {
            if (cubeMeshHelper == null)
            {
               Debug.LogError("Failed to find mesh for recyclying");
               return;
            }
            cubeMeshHelper.gameObject.Recycle();
         }

         /// <summary>
         /// The hinge is destroyed before pooling; SpawnSlotPrefab also strips any hinge from a
         /// reused instance.
         /// </summary>
         public void RecycleSlot()
         {
            Destroy(hingeJoint);
            transform.gameObject.Recycle();
         }
      }

      /// <summary>
      /// Index 0 is the bottom slot, held by baseJoint; the last entry is the top slot.
      /// </summary>
      private readonly List<TowerSlot> slots = new List<TowerSlot>();
      [SerializeField] private GameObject slotPrefab;
      [Space(10)]
      [SerializeField] private Rigidbody baseBody;
      [SerializeField] private HingeJoint baseJoint;
      [SerializeField] private GameObject ghostPrefab;
      [Space(10)]
      [SerializeField] private Material defaultPlayerMaterial;
      [SerializeField] private Material transparentPlayerMaterial;
      [SerializeField] private AnimationCurve blinkCurve;
      [Space(10)]
      [SerializeField] private AudioSource runningAudioSource;
      [SerializeField] private List<AudioSource> sfxAudioSources;
      private int sfxAudioSourcesCount = 0;
      [SerializeField] private AudioClip runSmall;
      [SerializeField] private AudioClip runMedium;
      [SerializeField] private AudioClip runHigh;
      [SerializeField] private AudioClip wallHitSound;
      [SerializeField] private AudioClip cubeFallSound;
      [SerializeField] private AudioClip cubeCollectedSound;
      [SerializeField] private AudioClip ghostCollectedSound;
      [SerializeField] private AudioClip ghostLostSound;
      [Space(10)]
      [SerializeField] private TMP_Text invicibilityLeftLabel;

      /// <summary>
      /// Per-slot drag multiplier: RefreshDragFactor gives the bottom slot slots.Count times this
      /// and the top slot this value once.
      /// </summary>
      [SerializeField] private float dragFactor = 0.3f;
      
      
      /// <summary>
      /// Pause before each extra ghost in SpawnSeveralGhosts.
      /// </summary>
      private readonly WaitForSeconds delay = new WaitForSeconds(0.3f);

      private SkinsPool   skinsPool;
      private LevelMover  levelMover;
      private Transform   transform;
      /// <summary>
      /// Number of standing cubes, readable through GetCubesCount. After the last cube is lost it
      /// is 0 while the bottom slot stays in slots for Revive.
      /// </summary>
      private static int  cubesCount;
      private int         ladderClimb;
      public static ObstacleType lastObstacle;
      private readonly Vector3 vectorUp = new Vector3(0f, 1f, 0f);
      /// <summary>
      /// The anchor is half a unit above this slot's centre and the connected anchor half a unit
      /// below the next one's. With slots spaced by vectorUp, the joint sits on the face between
      /// two cubes and turns about z.
      /// </summary>
      private readonly Vector3 hingeAnchor = new Vector3(0f, 0.5f, 0f);
      private readonly Vector3 hingeConnectedAnchor = new Vector3(0f, -0.5f, 0f);
      private readonly Vector3 hingeAxis = new Vector3(0f, 0f, 1f);
      /// <summary>
      /// Set by RemoveCube when the tower empties; Revive puts this mesh back into this slot.
      /// </summary>
      private TowerSlot reviveSlot;
      private CubeMeshHelper revivemeshHelper;
      /// <summary>
      /// True during the blink after a revive or when set through OnEnableInvincibility. The
      /// rolling-obstacle, hill and pit handlers skip cube loss while it is set.
      /// </summary>
      [System.NonSerialized] public static bool invincible = false;
      private WaitForSeconds jumpDelay = new WaitForSeconds(0.6f);
      /// <summary>
      /// Set from RemoveCube's moveDown flag when the last cube is lost; if true, Revive calls
      /// LowerLevelHeight.
      /// </summary>
      [System.NonSerialized] public static bool moveUpOnRevive = false;

      private void Awake()
      {
         sfxAudioSourcesCount = sfxAudioSources.Count;
         transform = base.transform;
         slots.Clear();
         EventsManager.OnCubeCollected += OnCubeCollected;
         EventsManager.OnRestart += OnRestart;
         EventsManager.OnStartGame += OnStart;
         EventsManager.OnGhostCollected += OnGhostCollected;
         skinsPool = SkinsPool.Instance;
         levelMover = LevelMover.Instance;
         // The clip id is looked up once by name so OnLadderEnter can play it directly.
         ladderClimb = SoundManager.ClipNameToId("Ladder");
      }

      private void OnDisable()
      {
         EventsManager.OnCubeCollected -= OnCubeCollected;
         EventsManager.OnRestart -= OnRestart;
         EventsManager.OnStartGame -= OnStart;
         EventsManager.OnGhostCollected -= OnGhostCollected;
      }

      /// <summary>
      /// PlayerController moves the whole tower sideways through this body.
      /// </summary>
      public Rigidbody GetBaseBody()
      {
         return baseBody;
      }

      /// <summary>
      /// Every child after index 0 is recycled, which removes all old slot objects. slots is
      /// cleared first, so the list never points at recycled slots. A single new cube is then
      /// attached to the base.
      /// </summary>
      private void OnStart()
      {
         StopAllCoroutines();
         invincible = false;
         slots.Clear();
         baseJoint.connectedBody = null;
         cubesCount = 0;
         if (transform.childCount > 1)
         {
            for (var i = transform.childCount - 1; i >= 1; i--)
            {
               transform.GetChild(i).gameObject.Recycle();
            }
         }
         SpawnFirstCube();
      }
      
      /// <summary>
      /// Resets counters and coroutines only; the slot objects stay in the hierarchy until OnStart
      /// recycles them.
      /// </summary>
      private void OnRestart()
      {
         invicibilityLeftLabel.text = string.Empty;
         invincible = false;
         StopAllCoroutines();
         slots.Clear();
         cubesCount = 0;
      }

      private void Update()
      {
         float deltaTime = Time.deltaTime;
         for (int i = 0; i < slots.Count; i++)
         {
            // Every slot is expected to hold a mesh here.
            slots[i].cubeMeshHelper.MeshUpdate(deltaTime);
         }
      }

      /// <summary>
      /// With at least one cube, entering a ladder costs nothing and only calls LowerLevelHeight.
      /// </summary>
      public void OnLadderEnter()
      {
         if (cubesCount < 1)
         {
            return;
         }
         SoundManager.Play(ladderClimb);
         levelMover.LowerLevelHeight();
      }
      
      /// <summary>
      /// Unlike the obstacle handlers, this removes a cube even while invincible.
      /// </summary>
      public void RemoveGhost(Vector3 colliderLocalPosition)
      {
         if (cubesCount < 1)
         {
            return;
         }
         TowerSlot bottomSlot = GetBottomSlot();
         RemoveCube(bottomSlot, colliderLocalPosition, true, false);
         PlaySound(ghostLostSound);
      }
      
      public void OnRollingObstacleHit(Vector3 colliderLocalPosition)
      {
         if (invincible || cubesCount < 1)
         {
            return;
         }
         TowerSlot bottomSlot = GetBottomSlot();
         RemoveCube(bottomSlot, colliderLocalPosition, true, false, true);
         PlaySound(wallHitSound);
      }

      /// <summary>
      /// While invincible a hill lowers the level instead of taking a cube. Otherwise the bottom
      /// cube is left behind with moveDown false, so the tower lowers the level and re-centres
      /// rather than falling.
      /// </summary>
      public void OnHillHit(Vector3 colliderLocalPosition)
      {
         if (cubesCount < 1)
         {
            return;
         }
         if (invincible)
         {
            levelMover.LowerLevelHeight();
            return;
         }
         lastObstacle = ObstacleType.Wall;
         TowerSlot bottomSlot = GetBottomSlot();
         RemoveCube(bottomSlot, colliderLocalPosition);
         PlaySound(wallHitSound);
      }
      
      public void OnPitFall(Vector3 pitPosition)
      {
         if (invincible || cubesCount < 1)
         {
            return;
         }
         lastObstacle = ObstacleType.Pit;
         TowerSlot bottomSlot = GetBottomSlot();
         // The lost cube falls toward the pit at the base's height.
         RemoveCube(bottomSlot, pitPosition, true, true);
         PlaySound(cubeFallSound);
      }
      
      /// <summary>
      /// Needs reviveSlot and revivemeshHelper from a RemoveCube that emptied the tower; the
      /// remembered mesh goes back into its slot before the countdown starts.
      /// </summary>
      public void Revive()
      {
         skinsPool.StopFallOnRevive();

         if (moveUpOnRevive)
         {
            levelMover.LowerLevelHeight();
         }

         reviveSlot.SetMesh(revivemeshHelper);
         revivemeshHelper.Sleep();
         StartCoroutine(TemporaryInvincibility());
      }

      private IEnumerator TemporaryInvincibility()
      {
         // With timeScale 0 the game stands still. The loop runs on unscaled time for 3 seconds,
         // and the label shows elapsed seconds rounded to whole numbers, counting up.
         Time.timeScale = 0f;
         invincible = true;
         for (float t = 0f; t < 3; t += Time.unscaledDeltaTime)
         {
            invicibilityLeftLabel.text = t.ToString("#0");
            yield return null;
         }
         invicibilityLeftLabel.text = string.Empty;
         Time.timeScale = 1f;
         // Restores the count to 1 for the re-seated cube before movement and events resume.
         cubesCount++;
         GameController.move = true;
         revivemeshHelper.Revive();
         runningAudioSource.clip = runSmall;
         runningAudioSource.Play();
         EventsManager.Revive();
         ChangeMeshMaterial(transparentPlayerMaterial, true);
         // t grows by deltaTime / 5, so the blink lasts 5 seconds. Alpha is sin(...) + 1.2,
         // between 0.2 and 2.2, and blinkCurve changes the sine's rate over time.
         float invincibleTime = 5f;
         float invincibleTimeNormalized = 1f / invincibleTime;
         Color color = Color.white;
         for (float t = 0f; t < 1f; t += Time.deltaTime * invincibleTimeNormalized)
         {
            float sinT = Mathf.Sin(t * invincibleTime * blinkCurve.Evaluate(t));
            color.a = sinT + 1.2f;
            transparentPlayerMaterial.color = color;
            yield return null;
         }
         ChangeMeshMaterial(defaultPlayerMaterial);
         invincible = false;
      }

      private void ChangeMeshMaterial(Material newMaterial, bool hideShadow = false)
      {
         // Only the first cubesCount slots are changed.
         for (var i = 0; i < cubesCount; i++)
         {
            slots[i].cubeMeshHelper.SetMaterial(newMaterial, hideShadow);
         }
      }

      /// <summary>
      /// Flags pick how the lost cube leaves: fallLostCube beats fallAndRotate, and otherwise it is
      /// left behind. moveDown makes the remaining tower fall; otherwise the level is lowered and
      /// the cubes re-centred.
      /// </summary>
      private void RemoveCube(TowerSlot bottomSlot, Vector3 targetPosition, bool moveDown = false, bool fallLostCube = false, bool fallAndRotate = false)
      {
         cubesCount--;
         // Losing the last cube leaves slots untouched: the slot and mesh are kept for Revive, and
         // moveUpOnRevive records whether this hit lowered the tower.
         if (!CheckCubes())
         {
            reviveSlot = bottomSlot;
            var lostCubeMesh = bottomSlot.GetMesh();
            revivemeshHelper = lostCubeMesh;
            lostCubeMesh.SetAnimation(CubeMeshHelper.AnimatorState.Stop);
            if (fallLostCube)
            {
               targetPosition.y = baseBody.position.y;
               skinsPool.FallLostCube(lostCubeMesh.transform, targetPosition, false);
            }
            else if (fallAndRotate)
            {
               skinsPool.FallAndRotateCube(lostCubeMesh.transform, false);
            }
            else
            {
               skinsPool.LeaveLostCube(lostCubeMesh.transform, false);
            }
            moveUpOnRevive = !moveDown;
            runningAudioSource.Stop();
            return;
         }

         // The lost mesh is captured before the shift, because the shift overwrites the bottom
         // slot's mesh.
         var bottomMesh = bottomSlot.GetMesh();
         var slotsCount = slots.Count;
         // Each slot takes the mesh above it. Example: slots A,B,C with meshes a,b,c become A=b,
         // B=c, C=c, and C is then recycled, leaving only a to drop away.
         for (int i = 0; i < slotsCount - 1; i++)
         {
            int next = i + 1;
            var nextMesh = slots[next].cubeMeshHelper;
            if (nextMesh == null)
            {
               continue;
            }
            slots[i].SetMesh(nextMesh);
         }
         
         var topSlot = GetTopSlot();
         slots.Remove(topSlot);
         topSlot.RecycleSlot();

         var nextBottomMesh = bottomSlot.GetMesh();
         nextBottomMesh.SetAnimation(CubeMeshHelper.AnimatorState.Walk);

         var newTopSlot = GetTopSlot();
         // The new top slot has nothing above it, so its hinge is removed.
         Destroy(newTopSlot.hingeJoint);
         bottomMesh.SetAnimation(CubeMeshHelper.AnimatorState.Stop);
         if (fallLostCube)
         {
            targetPosition.y = baseBody.position.y;
            skinsPool.FallLostCube(bottomMesh.transform, targetPosition, true);
         }
         else if (fallAndRotate)
         {
            skinsPool.FallAndRotateCube(bottomMesh.transform, true);
         }
         else
         {
            skinsPool.LeaveLostCube(bottomMesh.transform, true);
         }
         if (moveDown)
         {
            FallDown();
         }
         else
         {
            levelMover.LowerLevelHeight();
            AlignToCenter();
         }
         EventsManager.CubeLost();
         RefreshRunningSound();
      }
      
      /// <summary>
      /// Fires AllCubesLost whenever the count is zero or lower.
      /// </summary>
      private bool CheckCubes()
      {
         if (cubesCount > 0)
         {
            return true;
         }
         EventsManager.AllCubesLost();
         return false;
      }
      
      /// <summary>
      /// Spawns a fresh skin cube one unit ahead of the base, turns off its CubeObstacle detector
      /// and passes it to the Transform overload.
      /// </summary>
      public void OnCubeCollected()
      {
         // The overload below takes no cube into an empty tower, so none is spawned for it.
         if (cubesCount < 1)
         {
            return;
         }
         GameObject cube = skinsPool.SpawnPlayerCube(null);
         cube.transform.position = baseBody.position + Vector3.forward;
         cube.GetComponentInChildren<CubeObstacle>().SetDetectorActive(false);
         OnCubeCollected(cube.transform);
      }

      public void OnEnableInvincibility(bool enable)
      {
         invincible = enable;
      }
      
      private void OnGhostCollected(Transform ghostTransform)
      {
         if (cubesCount < 1)
         {
            return;
         }
         PlaySound(ghostCollectedSound);
         
         ghostTransform.GetComponent<CubeMeshHelper>().ghostParticlesEffect.PlayPickUpEffect();
         SpawnNewPlayerCube(ghostTransform);
         // One collected ghost yields three ghost cubes: this one now and two more from the
         // coroutine.
         StartCoroutine(SpawnSeveralGhosts());
      }
      
      /// <summary>
      /// Each of the two extra ghosts appears after the 0.3 s delay and stops early if the tower
      /// has emptied. Its pick-up effect starts one frame after it joins the tower.
      /// </summary>
      private IEnumerator SpawnSeveralGhosts()
      {
         const int   ghostAmount = 2;
         for (var i = 0; i < ghostAmount; i++)
         {
            yield return delay;
            if (cubesCount < 1)
            {
               yield break;
            }
            PlaySound(ghostCollectedSound);
            var ghostInstance = ghostPrefab.Spawn();
            ghostInstance.transform.position = baseBody.position;
            AddGhostToTower(ghostInstance.transform);
            yield return null;
            ghostInstance.GetComponent<CubeMeshHelper>().ghostParticlesEffect.PlayPickUpEffect();
         }
      }

      public void OnCubeCollected(Transform collectedCube)
      {
         if (cubesCount < 1)
         {
            return;
         }
         SpawnNewPlayerCube(collectedCube);
         OnCollectedSound();
      }

      private void AddGhostToTower(Transform collectedGhost)
      {
         if (cubesCount < 1)
         {
            return;
         }
         // delayedJump makes the tower jump 0.6 s later instead of at once.
         SpawnNewPlayerCube(collectedGhost, true);
         OnCollectedSound();
      }

      private void OnCollectedSound()
      {
         // About 85% of pickups use the default clip. Otherwise the skin's clip is tried at plain
         // time-scale pitch, falling back to the default clip with height pitch.
         if (Random.value > 0.15f)
         {
            PlaySound(cubeCollectedSound);
         }
         else
         {
            AudioClip skinCubeCollectedSound = skinsPool.GetOnCollectedSound();
            bool noPitch = true;
            if (skinCubeCollectedSound == null)
            {
               skinCubeCollectedSound = cubeCollectedSound;
               noPitch = false;
            }
            PlaySound(skinCubeCollectedSound, noPitch);
         }
      }
      
      private void PlaySound(AudioClip clip, bool noPitch = false)
      {
         var audioSource = GetAvaialbeSource();
         audioSource.clip = clip;
         // Example: 6 cubes at timeScale 1 give pitch 1.3; noPitch keeps it at the time scale.
         audioSource.pitch = noPitch ? Time.timeScale : Time.timeScale + cubesCount * 0.05f;
         audioSource.Play();
      }
      
      /// <summary>
      /// Returns the first idle source; if all are busy, source 0 is reused and its clip is cut
      /// off.
      /// </summary>
      private AudioSource GetAvaialbeSource()
      {
         for (var i =0; i < sfxAudioSourcesCount; i++)
         {
            if (!sfxAudioSources[i].isPlaying)
            {
               return sfxAudioSources[i];
            }
         }
         return sfxAudioSources[0];
      }
      
      /// <summary>
      /// Builds the single starting slot one unit above the base and hooks baseJoint to it; this is
      /// the only place the count starts from 0.
      /// </summary>
      private void SpawnFirstCube()
      {
         GameObject slotInstance = SpawnSlotPrefab();
         GameObject skinCube = skinsPool.SpawnFirstPlayerCube(slotInstance.transform);
         skinCube.GetComponentInChildren<CubeObstacle>().SetDetectorActive(false);
         Rigidbody rigidBody = slotInstance.GetComponent<Rigidbody>();
         var slot = new TowerSlot
         {
            transform = slotInstance.transform,
            rigidBody = rigidBody
         };
         var meshHelper = skinCube.GetComponent<CubeMeshHelper>();
         meshHelper.FaceToPlayer(false);
         meshHelper.SetAnimation(CubeMeshHelper.AnimatorState.Walk);
         slot.SetMesh(meshHelper);
         rigidBody.position = baseBody.position + vectorUp;
         baseJoint.connectedBody = rigidBody;
         slots.Add(slot);
         cubesCount++;
         runningAudioSource.clip = runSmall;
         runningAudioSource.Play();
         EventsManager.CollectedCubesAmountChanged(cubesCount);
      }

      /// <summary>
      /// Any hinge is removed so a slot only gets one once something is stacked on it.
      /// </summary>
      private GameObject SpawnSlotPrefab()
      {
         GameObject slotInstance = slotPrefab.Spawn(transform);
         HingeJoint hingeJoint = slotInstance.GetComponent<HingeJoint>();
         if (hingeJoint)
         {
            Destroy(hingeJoint);
         }
         return slotInstance;
      }
      
      /// <summary>
      /// Adds a slot on top and hinges the old top to it with zero limits, which keeps the stack
      /// rigid about z. Meshes then shift up one slot, and the collected mesh lands in the bottom
      /// slot at its current world position.
      /// </summary>
      private void SpawnNewPlayerCube(Transform collectedCube, bool delayedJump = false)
      {
         GameObject slotInstance = SpawnSlotPrefab();
         Rigidbody slotRigidBody = slotInstance.GetComponent<Rigidbody>();
         var newSlot = new TowerSlot
         {
            transform = slotInstance.transform,
            rigidBody = slotRigidBody
         };
         TowerSlot topSlot = GetTopSlot();
         HingeJoint hingeJoint = topSlot.transform.gameObject.AddComponent<HingeJoint>();
         topSlot.hingeJoint = hingeJoint;
         hingeJoint.anchor = hingeAnchor;
         hingeJoint.axis = hingeAxis;
         hingeJoint.autoConfigureConnectedAnchor = false;
         hingeJoint.connectedAnchor = hingeConnectedAnchor;
         hingeJoint.limits = new JointLimits {min = 0, max = 0};
         hingeJoint.useLimits = true;
         hingeJoint.enablePreprocessing = false;
         slotInstance.transform.position = topSlot.transform.position + vectorUp;
         slotRigidBody.position = topSlot.rigidBody.position + vectorUp;
         hingeJoint.connectedBody = newSlot.rigidBody;
         var meshHelper = collectedCube.GetComponent<CubeMeshHelper>();
         // The slot must be added before the shift so its index exists.
         slots.Add(newSlot);
         cubesCount++;
         int count = slots.Count;
         // Each slot takes the mesh below it. Example: meshes a,b in A,B plus new slot C become
         // C=b and B=a, then A receives the collected cube.
         for (int i = count-1; i > 0; i--)
         {
            int prev = i - 1;
            var prevMesh = slots[prev].cubeMeshHelper;
            if (prevMesh == null)
            {
               continue;
            }
            prevMesh.SetAnimation(CubeMeshHelper.AnimatorState.Balancing);
            slots[i].SetMesh(prevMesh);
         }
         TowerSlot bottomSlot = GetBottomSlot();
         bottomSlot.SetMesh(meshHelper, collectedCube.position);
         meshHelper.AlignToCenter();
         meshHelper.SetAnimation(CubeMeshHelper.AnimatorState.Walk);
         if (invincible)
         {
            meshHelper.SetMaterial(transparentPlayerMaterial, true);
         }
         else
         {
            meshHelper.SetMaterial(defaultPlayerMaterial, false);
         }
         // Runs after the new mesh is seated so a collected ghost also moves to the bottom.
         SortGhostsToBottom();
         
         if (delayedJump)
         {
            StartCoroutine(DelayedJump());
         }
         else
         {
            Jump();
         }
         RefreshDragFactor();
         RefreshRunningSound();
         EventsManager.CollectedCubesAmountChanged(cubesCount);
      }
      
      /// <summary>
      /// Swaps each ghost mesh with the lowest non-ghost slot below it, so ghosts end up as a run
      /// at the bottom. Example: meshes [c, g] become [g, c]. Their timers are then reordered.
      /// </summary>
      private void SortGhostsToBottom()
      {
         int count = slots.Count;
         for (var i = 0; i < count; i++)
         {
            var slot = slots[i];
            var mesh = slot.cubeMeshHelper;
            if (!mesh.ghost)
            {
               continue;
            }
            
            var lowestGhostSlot = FindLowestSlotForGhost(out var ghostSlotIndex);
            // If the first non-ghost slot is above this ghost, this ghost is already in the bottom
            // run.
            if (ghostSlotIndex > i)
            {
               //Already at correct position;
               continue;
            }
            var ghostMesh = mesh;
            var bottomMesh = lowestGhostSlot.cubeMeshHelper;
            lowestGhostSlot.SetMesh(ghostMesh);
            slot.SetMesh(bottomMesh);
         }
         ResetGhostTime();
      }

      /// <summary>
      /// Returns the first non-ghost slot from the bottom; if every mesh is a ghost, it logs and
      /// falls back to index slots.Count - 2.
      /// </summary>
      private TowerSlot FindLowestSlotForGhost(out int slotIndex)
      {
         int count = slots.Count;
         for (var i = 0; i < count; i++)
         {
            var slot = slots[i];
            var mesh = slot.cubeMeshHelper;
            if (!mesh.ghost)
            {
               slotIndex = i;
               return slot;
            }
         }
         Debug.LogError("Failed to find slot for ghost");
         slotIndex = slots.Count - 2;
         return slots[slotIndex];
      }

      /// <summary>
      /// Reads the timers of the ghost run starting at slot 0, stops at the first non-ghost, sorts
      /// them and writes them back in ascending order. Example: [0.8, 0.2, 0.5] becomes [0.2, 0.5,
      /// 0.8], so the lowest ghost has the least elapsed time.
      /// </summary>
      private void ResetGhostTime()
      {
         int count = slots.Count;
         var list = new List<float>();
         for (var i = 0; i < count; i++)
         {
            var slot = slots[i];
            var mesh = slot.cubeMeshHelper;
            if (!mesh.ghost)
            {
               break;
            }
            list.Add(mesh.GetGhostTimeElapsed());
         }

         int ghostCount = list.Count;
         if (ghostCount == 0)
         {
            return;
         }
         list.Sort((x, y) => x.CompareTo(y));
         for (var i = ghostCount-1; i >= 0; i--)
         {
            var slot = slots[i];
            var mesh = slot.cubeMeshHelper;
            mesh.SetGhostTimeElapsed(list[i]);
         }
      }

      /// <summary>
      /// Both accessors below need slots to be non-empty.
      /// </summary>
      private TowerSlot GetTopSlot()
      {
         return slots[slots.Count-1];
      }

      private TowerSlot GetBottomSlot()
      {
         return slots[0];
      }

      private void AlignToCenter()
      {
         for (int i = slots.Count - 1; i >= 0; i--)
         {
            slots[i].cubeMeshHelper.AlignToCenter();
         }
      }

      /// <summary>
      /// The bottom slot never jumps. Slot 1 starts at once, middle slots after 0.1 and the top
      /// after 0.15; with only two slots, slot 1 alone jumps.
      /// </summary>
      private void Jump()
      {
         if (slots.Count < 2)
         {
            return;
         }
         slots[1].cubeMeshHelper.StartJump(0f);
         for (var i = 2; i < slots.Count-1; i++)
         {
            slots[i].cubeMeshHelper.StartJump(0.1f);
         }

         if (slots.Count > 2)
         {
            slots[slots.Count - 1].cubeMeshHelper.StartJump(0.15f);
         }
      }

      private IEnumerator DelayedJump()
      {
         yield return jumpDelay;
         Jump();
      }

      private void FallDown()
      {
         int count = slots.Count;
         for (int i = 0; i < count; i++)
         {
            slots[i].cubeMeshHelper.StartFall();
         }
      }
      
      public void RefreshDragFactor()
      {
         int count = slots.Count;
         for (int i = 0; i < count; i++)
         {
            // Example: 4 slots with factor 0.3 give drag 1.2, 0.9, 0.6 and 0.3 from bottom to top.
            slots[i].rigidBody.drag = (count - i) * dragFactor;
         }
      }
      
      public static int GetCubesCount()
      {
         return cubesCount;
      }
      
      private void RefreshRunningSound()
      {
         // Fewer than 3 cubes use the small loop, 3 to 6 the medium one and 7 or more the high
         // one; playback restarts on every call.
         if (cubesCount < 3)
         {
            runningAudioSource.clip = runSmall;
         }
         else if (cubesCount >= 3 && cubesCount <= 6)
         {
            runningAudioSource.clip = runMedium;
         }
         else
         {
            runningAudioSource.clip = runHigh;
         }
         runningAudioSource.Play();
      }
   }
}
