/*
 * Holds a list of transition chunk prefabs with their depths as an editor-created asset. Callers
 * can draw a random entry, pre-create one pooled instance for each prefab, rebuild the list from a
 * set of objects, and recompute each depth from the prefab's child positions. Entries rebuilt by
 * RefreshChunks have depth 0 until RecalcEndPoints runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Tools;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Level
{
    [Serializable]
    public class TransitionChunkData
    {
        public GameObject transitionChunkPrefab;
        public int depth;
    }

    [CreateAssetMenu(fileName = "TransitionChunkPool", menuName = "Add TransitionChunkPool")]
    public class TransitionChunkPool : ScriptableObject
    {
        [SerializeField] private List<TransitionChunkData> transitionChunks;

        public TransitionChunkData GetRandom()
        {
	        // Each entry is equally likely, because the integer Random.Range excludes its upper
	        // bound.
	        return transitionChunks[UnityEngine.Random.Range(0, transitionChunks.Count)];
        }

        public void AddTransitionsToObjectPool()
        {
            foreach (var chunk in transitionChunks)
            {
	            // Pre-creates one pooled instance of each transition prefab.
	            ObjectPool.CreatePool(chunk.transitionChunkPrefab, 1);
            }
        }
        
        public void RecalcEndPoints()
        {
            foreach (var chunk in transitionChunks)
            {
                // maxZ starts at 0, so children at negative z never raise the depth.
                float maxZ = 0;
                foreach (Transform cube in chunk.transitionChunkPrefab.transform)
                {
                    if (cube.localPosition.z > maxZ) maxZ = cube.localPosition.z;
                }
                // The cast truncates the largest child z, then adds 1. For example, children
                // reaching z 6.4 give a depth of 7.
                chunk.depth = (int)maxZ + 1;
            }
        }

		public void RefreshChunks(Object[] chunks)
		{
			transitionChunks.Clear();
			foreach (var transitionChunkPrefab in chunks)
			{
				// Only the prefab is set, so depth stays 0. Objects that are not GameObjects
				// become entries with a null prefab.
				transitionChunks.Add(new TransitionChunkData { transitionChunkPrefab = transitionChunkPrefab as GameObject });	
			}
		}
    }
}
