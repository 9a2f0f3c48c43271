/*
 * Builds the stepped transitions between stages out of pooled chunks, rotating through a fixed set
 * of parent objects that each hold one built transition. GenerateTransition clears the next
 * parent, stacks one random chunk per stage, reskins each chunk, may attach a ladder and fills the
 * floor under it with stubs. It remembers the theme of the last call, so only the top stage gets
 * the new theme, and a theme-change trigger is placed when the theme differs. Tutorial events
 * suppress ladders while a tutorial runs, and OnRestart clears that flag and the remembered theme.
 */
using Assets.Scripts.Obstacles;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Level
{
    public class TransitionsGenerator : MonoBehaviour
    {
        [Range(0, 1)] [SerializeField] private float possibilityOfConsumableDrop;
        [Range(0, 1)] [SerializeField] private float possibilityOfLadderDrop;

        [Space(10)] 
        [SerializeField] private GameObject coinPrefab;
        [SerializeField] private GameObject ladderPrefab;
        [SerializeField] private GameObject playerEnteredNewThemeTrigger;

        [Space(10)] [SerializeField] private TransitionChunkPool transitionChunkPool;
        
        private SkinsPool skinsPool;

        [SerializeField] private GameObject transitionFloorPrefab;

        private Transform transform;
        /// <summary>
        /// Children of this object captured in Awake; the array keeps them even after their own
        /// children are recycled.
        /// </summary>
        private Transform[] transitionsParents;
        private int transitionsCount;
        private int transitionIndex;
        private bool tutorialInProgress;

        /// <summary>
        /// Theme used by the previous GenerateTransition call; null until the first call after
        /// start or OnRestart.
        /// </summary>
        private StageDataWithMesh previousStageData;

        private void Awake()
        {
            transform = gameObject.transform;
            transitionsCount = transform.childCount;

            transitionsParents = new Transform[transitionsCount];
            for (var i = 0; i < transitionsCount; i++)
            {
                // save link to the transition parents, 
                // cause we remove transitions to the pool
                transitionsParents[i] = transform.GetChild(i);
            }
            
            EventsManager.OnTutorialCompleted += OnTutorialCompleted;
            EventsManager.OnTutorialStarted += OnTutorialStarted;
        }

        private void OnDestroy()
        {
            EventsManager.OnTutorialCompleted -= OnTutorialCompleted;
            EventsManager.OnTutorialStarted -= OnTutorialStarted;
        }
        
        private void OnTutorialStarted()
        {
            tutorialInProgress = true;
        }

        private void OnTutorialCompleted()
        {
            tutorialInProgress = false;
        }

        public void OnRestart()
        {
            tutorialInProgress = false;
            previousStageData = null;
        }

        private void Start()
        {
            skinsPool = Singleton<SkinsPool>.Instance;
            transitionChunkPool.AddTransitionsToObjectPool();
        }

        private Transform GetTransitionParent()
        {
            // Pre-increments before indexing, so with 3 parents the calls use indices 1, 2, 0, 1
            // and so on; a parent is reused only after all the others were.
            transitionIndex++;
            if (transitionIndex >= transitionsCount)
                transitionIndex = 0;

            var transitionParent = transitionsParents[transitionIndex];
            
            // Recycles the parent's old contents from the last child down, so indices stay valid
            // if recycling detaches a child.
            for(int i = transitionParent.childCount - 1; i >= 0; i--)
                transitionParent.GetChild(i).gameObject.Recycle();
                
            return transitionParent;
        }

        /// <summary>
        /// Returns the filled parent; depth is the sum of chunk depths and firstStageLadder is the
        /// ladder of stage 0, or null when none spawned there.
        /// </summary>
        public Transform GenerateTransition(int stagesAmount, out int depth, out Transform firstStageLadder)
        {
            firstStageLadder = null;
            var parent = GetTransitionParent();

            var position = Vector3.zero;
            depth = 0;

            var currentStageData = ThemesLocator.GetCurrentStageData();
            // Also true on the first call after OnRestart, because previousStageData is null then;
            // the trigger goes at the origin of the transition.
            if (currentStageData != previousStageData)
            {
                playerEnteredNewThemeTrigger.Spawn(parent, position);
            }

            if (previousStageData == null)
                previousStageData = currentStageData;
            
            // Each stage sits one unit higher and chunkData.depth further along z; with depths 2,
            // 3, 2 the stages start at (y 0, z 0), (1, 2) and (2, 5), and depth comes out as 7.
            for (var i = 0; i < stagesAmount; i++)
            {
                // Only the top stage wears the current theme; lower stages, and the ladders and
                // floor stubs of every stage, keep the previous one.
                var stageData = i == stagesAmount - 1
                    ? currentStageData
                    : previousStageData;

                var chunkData = transitionChunkPool.GetRandom();

                var chunk = chunkData.transitionChunkPrefab.Spawn(parent, position);
                var transitionMeshesCache = chunk.GetComponent<TransitionMeshesCache>();
                
                // overriding meshes
                transitionMeshesCache.ReplaceMeshes(stageData);

                var ladderTransform = TrySpawnLadder(transitionMeshesCache, chunk, previousStageData, parent);
                if (i == 0)
                {
                    firstStageLadder = ladderTransform;
                }

                AddFloorStubs(position, previousStageData, chunkData.depth, parent, i == 0);
                position.y++;
                position.z += chunkData.depth;
                depth += chunkData.depth;
            }

            previousStageData = currentStageData;
            return parent;
        }

        private void TrySpawnConsumable(TransitionMeshesCache transitionMeshesCache, Transform parent)
        {
            if (Random.value < possibilityOfConsumableDrop)
                return;

            var position = transitionMeshesCache.GetRandomCube().position;
            position.y++;

            // spawn a coin or skin
            if (Random.value > 0.5f)
            {
                var playerCube = skinsPool.SpawnCollectablePlayerCube(parent, position);
                playerCube.transform.position = position;
            }
            else
            {
                var coin = coinPrefab.Spawn(parent);
                coin.transform.position = position;
            }
        }

        private Transform TrySpawnLadder(TransitionMeshesCache transitionMeshesCache, GameObject transition, StageDataWithMesh stageData, Transform parent)
        {
            // No ladder during the tutorial; otherwise one spawns only when Random.value is at
            // least possibilityOfLadderDrop.
            if (tutorialInProgress || Random.value < possibilityOfLadderDrop)
                return null;

            var position = transitionMeshesCache.GetRandomEdgeWall().position;
            // Places the ladder one unit back along z from a randomly chosen edge wall of the
            // chunk.
            position.z--;

            var instance = ladderPrefab.Spawn(parent);
            instance.transform.position = position;

            // Binds the ladder to this chunk's hill controller, so climbing it marks that hill as
            // triggered.
            instance.GetComponent<LadderObstacle>()
                .SetHillObstacleController(transition.GetComponent<HillObstacleController>(), stageData);

            return instance.transform;
        }

        /// <summary>
        /// Lays one floor stub per unit of depth, one level below the stage; with skipFirst set the
        /// first cell is skipped, so stage 0 with depth 3 gets stubs only at its second and third
        /// z.
        /// </summary>
        private void AddFloorStubs(Vector3 position, StageDataWithMesh previousStageData, int depth, Transform parent, bool skipFirst)
        {
            // getting back down by 1
            position.y--;
            for (var i = 0; i < depth; i++)
            {
                if (skipFirst)
                {
                    position.z++;
                    skipFirst = false;
                    continue;
                }

                var stubInstance = transitionFloorPrefab.Spawn(parent, position);
                var transitionMeshesCache = stubInstance.GetComponent<TransitionMeshesCache>();

                transitionMeshesCache.ReplaceMeshes(previousStageData);
                position.z++;
            }
        }
    }
}
