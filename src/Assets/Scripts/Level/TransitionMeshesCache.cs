/*
 * Holds the mesh filters, renderers and player triggers found under a transition chunk so they can
 * be reskinned and sampled without searching again. Awake caches them once. ReplaceMeshes swaps
 * each ground mesh and texture block to a stage's theme. The two random getters pick spawn anchors
 * from the cached arrays.
 */
using Assets.Scripts.Obstacles;
using Assets.Scripts.Themes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Level
{
    public class TransitionMeshesCache : MonoBehaviour
    {
        private MeshFilter[] meshFilters;
        private MeshRenderer[] meshRenderers;
        private int meshCount;

        private List<PlayerTrigger> playerTriggers;
        private int collidersCount;

        /// <summary>
        /// Last stage data applied, compared by reference so a pooled chunk already wearing this
        /// theme is left untouched.
        /// </summary>
        private StageDataWithMesh previousStageDataWithMesh;

        private void Awake()
        {
            meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
            meshFilters = gameObject.GetComponentsInChildren<MeshFilter>();
            meshCount = meshFilters.Length;

            playerTriggers = gameObject.GetComponentsInChildren<PlayerTrigger>().ToList();
            // Walks backwards so RemoveAt does not shift entries not yet checked; triggers tagged
            // IgnoreForLadderSpawn are dropped, so GetRandomEdgeWall never returns them.
            for (int i = playerTriggers.Count - 1; i >= 0; i--)
            {
                if (playerTriggers[i].gameObject.CompareTag("IgnoreForLadderSpawn"))
                    playerTriggers.RemoveAt(i);
            }

            collidersCount = playerTriggers.Count;
        }

        public void ReplaceMeshes(StageDataWithMesh stageData)
        {
            if (previousStageDataWithMesh == stageData)
                return;

            previousStageDataWithMesh = stageData;

            for (var i = 0; i < meshCount; i++)
            {
                meshFilters[i].mesh = stageData.mesh.GetGroundMesh(meshFilters[i].mesh.name);
                meshRenderers[i].SetPropertyBlock(stageData.textureProperty);
            }
        }

        /// <summary>
        /// Re-reads the filters itself because Awake may not have run, and looks meshes up by
        /// sharedMesh name; no property blocks are set here.
        /// </summary>
        public void ReplaceMeshes_Editor(StageDataWithMesh stageData)
        {
            meshFilters = gameObject.GetComponentsInChildren<MeshFilter>();
            meshCount = meshFilters.Length;

            for (var i = 0; i < meshCount; i++)
            {
                meshFilters[i].mesh = stageData.mesh.GetGroundMesh(meshFilters[i].sharedMesh.name);
            }
        }

        public Transform GetRandomCube()
        {
            // The int overload of Random.Range excludes its upper bound, so any index from 0 to
            // meshCount - 1 can be chosen.
            return meshFilters[Random.Range(0, meshCount)].transform;
        }

        public Transform GetRandomEdgeWall()
        {
            return playerTriggers[Random.Range(0, collidersCount)].transform;
        }
    }
}
