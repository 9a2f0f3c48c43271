/*
 * Returns finished chunks and trailing transitions to the object pool. RecycleChunk starts a
 * coroutine that waits one second and then waits for as long as GameController.move is false. If
 * it had to wait, it pauses another second once the game moves again. It then queues the chunk's
 * children and raises ChunkRecycled, which makes LevelGenerator build the next chunk. Finally it
 * queues the children of the first transition lying behind the origin. Update drains the shared
 * queue in batches across frames. A restart clears the pause flag and stops pending recycles.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Level
{
    public class ChunkRecycler : MonoBehaviour
    {
        private const string NextThemeTag = "NewThemeStarted";
        /// <summary>
        /// This single instance is shared by every recycle coroutine.
        /// </summary>
        private readonly WaitForSeconds delayBeforeRecycle = new WaitForSeconds(1f);

        [SerializeField] private Transform transitionsRoot;
        private List<Transform> objectsToRecycle = new List<Transform>();

        private int transitionsCount;

        /// <summary>
        /// Shared by all running recycle coroutines, so one pause adds the extra delay to whichever
        /// coroutine checks it first.
        /// </summary>
        private bool gameOverOnRecycle;

        void Awake()
        {
            // The transition count is captured once here. Transitions added under the root later
            // are never searched.
            transitionsCount = transitionsRoot.childCount;
            EventsManager.OnRestart += OnRestart;
        }

        private void OnDestroy()
        {
            EventsManager.OnRestart -= OnRestart;
        }
	
        private void OnRestart()
        {
            gameOverOnRecycle = false;
            StopAllCoroutines();
        }

        private void Update()
        {
            //recycling collected objects in portions over several frames
            for(int i = objectsToRecycle.Count - 1; i >= 0; i--)
            {
                objectsToRecycle[i].Recycle();
                objectsToRecycle.RemoveAt(i);

                // Each frame works down from the end of the list to the next index that is a
                // multiple of 30. For example, with 75 queued objects one frame recycles indices
                // 74 to 60, the next frame 59 to 30, then 29 to 0.
                if (i % 30 == 0)
                    break;
            }
        }

        public void RecycleChunk(ChunkMap ChunkMap)
        {
            StartCoroutine(RecycleChunkMap(ChunkMap));
        }

        private IEnumerator RecycleChunkMap(ChunkMap ChunkMap)
        {
            yield return delayBeforeRecycle;

            while (!GameController.move)
            {
                //standing somewhere while it's GO, now everything is working again - continuing recycling
                gameOverOnRecycle = true;
                yield return null;
            }
            if(gameOverOnRecycle)
            {
                gameOverOnRecycle = false;
                yield return delayBeforeRecycle;
            }
		
            // The chunk's children are queued before the event fires, so the chunk is empty by the
            // time a new one is generated.
            CollectChildrenToRecycle(ChunkMap.transform);
            EventsManager.ChunkRecycled();

            var transition = FindTransitionToRecycle();
            if (transition == null)
                yield break;
		
            CollectChildrenToRecycle(transition);
        }

        private void CollectChildrenToRecycle(Transform transformToRecycle)
        {
            for (int i = transformToRecycle.childCount-1; i >= 0; i--)
            {
                objectsToRecycle.Add(transformToRecycle.GetChild(i));
            }
            // Detaching unparents the queued objects at once, while Update recycles them over the
            // following frames.
            transformToRecycle.DetachChildren();
        }


        /// <summary>
        /// Looking for a transition far away behind a player and returning it if found
        /// </summary>
        private Transform FindTransitionToRecycle()
        {
            for (int i = 0; i < transitionsCount; i++)
            {
                var transition = transitionsRoot.GetChild(i);
                // Checks world z, and only the first transition found behind the origin is
                // returned.
                if (transition.position.z < 0)
                    return transition;
            }

            return null;
        }
    }
}
