/*
 * Builds a per-stage cache from the ThemesContainer asset, tracks the current and previous stage,
 * and spawns ground blocks, top decorations and stick pieces dressed for a stage. Awake fills the
 * cache and registers the pool with ThemesLocator; ChangeStage then steps through the stages in
 * container order, wrapping around, and raises the background colour event. Spawn methods use the
 * current stage, the previous stage, or stage data passed in, and apply that stage's texture
 * through a MaterialPropertyBlock and its mesh through the MeshFilter.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Level;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Themes
{
    public class ThemesPool : Singleton<ThemesPool>
    {
        [SerializeField]
        private ThemesContainer themesContainer;

        [SerializeField]
        private GameObject groundPrefab;
        [SerializeField]
        private GameObject groundRetroWavePrefab;
        [SerializeField]
        private GameObject groundWithShadowPrefab;

        [SerializeField]
        private GameObject selfElumStickPrefab;

        private Dictionary<StageType, StageDataWithMesh> stagesCache;
        /// <summary>
        /// Stage types in the same order as themesContainer.stages; stageIndex indexes into this
        /// array.
        /// </summary>
        private StageType[] stagesOrder;
        private StageDataWithMesh currentStageData;
        private StageDataWithMesh previousStageData;
        /// <summary>
        /// Index of the stage the next ChangeStage will show, not of the stage currently shown.
        /// </summary>
        private int stageIndex;
        private int stagesCount;
        /// <summary>
        /// Index restored by OnRestart; set only when OnNewSkinSelected finds its stage.
        /// </summary>
        private int defaultStartIndex;
        private StageType currentTheme = StageType.Canyon;
        private Vector3 selfElumStickRotation = Vector3.zero;
        private readonly Vector3 vectorZero = Vector3.zero;

        private void Awake()
        {
            InitThemesCache();

            previousStageData = currentStageData;

            ThemesLocator.Provide(this);
        }

        /// <summary>
        /// Rewinds to the start stage and switches to it at once, with the background change flag
        /// set.
        /// </summary>
        public void OnRestart()
        {
            stageIndex = defaultStartIndex;
            ChangeStage(true);
        }

        /// <summary>
        /// Duplicate mesh ids or stage types make Dictionary.Add throw, and a meshId with no
        /// matching StageMeshData makes the indexer throw, so the asset needs unique, matching
        /// entries. topStuff takes the mesh list of the first TopStuffData with the same stageType.
        /// </summary>
        private void InitThemesCache()
        {
            stagesCount = themesContainer.stages.Count;
            stagesCache = new Dictionary<StageType, StageDataWithMesh>(stagesCount);

            var meshesCache = new Dictionary<int, StageMeshData>(themesContainer.meshes.Count);
            for (var i = 0; i < themesContainer.meshes.Count; i++)
            {
                meshesCache.Add(themesContainer.meshes[i].id, themesContainer.meshes[i]);
            }

            // The texture is set under _MainTex once per stage here, so spawning only applies the
            // prepared block.
            var textureID = Shader.PropertyToID("_MainTex");
            stagesOrder = new StageType[stagesCount];
            for (var i = 0; i < stagesCount; i++)
            {
                var stageData = themesContainer.stages[i];
                stagesOrder[i] = stageData.stageType;

                var textureProperty = new MaterialPropertyBlock();
                textureProperty.SetTexture(textureID, stageData.texture);
                stagesCache.Add(stageData.stageType,
                    new StageDataWithMesh
                    {
                        stageType = stageData.stageType,
                        mesh = meshesCache[stageData.meshId],
                        topStuff = themesContainer.topStuff.FirstOrDefault(t => t.stageType == stageData.stageType)
                            .mesh.ToArray(),
                        textureProperty = textureProperty,
                        pitParticlesColor = stageData.pitParticlesColor,
                        backgroundColor = stageData.backgroundColor,
                        dustLightParticlesColor = stageData.dustLightParticlesColor,
                        dustParticlesColor = stageData.dustParticlesColor
                    });
            }
        }

        /// <summary>
        /// If startStage is not in stagesOrder, both indexes keep their old values and ChangeStage
        /// shows whatever stageIndex already points at.
        /// </summary>
        public void OnNewSkinSelected(StageType startStage)
        {
            for (var i = 0; i < stagesCount; i++)
            {
                if (stagesOrder[i] == startStage)
                {
                    stageIndex = i;
                    defaultStartIndex = i;
                    break;
                }
            }

            ChangeStage(true);
        }

        /// <summary>
        /// Shows stagesOrder[stageIndex] and then advances the index with wrap-around; the stage
        /// shown until now becomes previousStageData. Example: with 3 stages and stageIndex 2,
        /// stage 2 becomes current and stageIndex goes back to 0.
        /// </summary>
        public void ChangeStage(bool changeBackground = false)
        {
            previousStageData = currentStageData;

            currentTheme = stagesOrder[stageIndex];
            currentStageData = stagesCache[currentTheme];

            EventsManager.BackgrounColorChange(currentStageData.backgroundColor, changeBackground);

            stageIndex++;
            if (stageIndex >= stagesCount)
            {
                stageIndex = 0;
            }
        }

        public bool IsCurrentTheme(StageType stageType)
        {
            return currentTheme == stageType;
        }

        public GameObject GetGround(GroundType groundType)
        {
            return GetGround(groundType, currentStageData, false);
        }

        public GameObject GetGroundWithShadow(GroundType groundType)
        {
            return GetGround(groundType, currentStageData, true);
        }

        public GameObject GetGround(GroundType groundType, StageDataWithMesh stageData)
        {
            return GetGround(groundType, stageData, false);
        }

        public GameObject GetGroundWithShadow(GroundType groundType, StageDataWithMesh stageData)
        {
            return GetGround(groundType, stageData, true);
        }

        public GameObject GetPreviousStageGround(GroundType groundType)
        {
            return GetGround(groundType, previousStageData, false);
        }

        /// <summary>
        /// Both prefabs need a MeshFilter and a MeshRenderer. The property block swaps in the stage
        /// texture, and the mesh comes from the stage's StageMeshData, which may pick a random
        /// variant.
        /// </summary>
        private GameObject GetGround(GroundType groundType, StageDataWithMesh stageData, bool withShadow)
        {
            var cube = withShadow ? groundWithShadowPrefab.Spawn() : groundPrefab.Spawn();
            var meshFilter = cube.GetComponent<MeshFilter>();

            var meshRenderer = cube.GetComponent<MeshRenderer>();
            meshRenderer.SetPropertyBlock(stageData.textureProperty);

            meshFilter.mesh = stageData.mesh.GetGroundMesh(groundType);

            return cube;
        }

        public GameObject GetStuff()
        {
            return GetStuff(currentStageData);
        }

        public GameObject GetPreviousStageStuff()
        {
            return GetStuff(previousStageData);
        }

        /// <summary>
        /// Always spawns the shadowless ground prefab and gives it a random top-stuff mesh from the
        /// stage.
        /// </summary>
        public GameObject GetStuff(StageDataWithMesh stageData)
        {
            var crate = groundPrefab.Spawn();
            var meshFilter = crate.GetComponent<MeshFilter>();
            meshFilter.mesh = stageData.GetRandomStuff();

            var meshRenderer = crate.GetComponent<MeshRenderer>();
            meshRenderer.SetPropertyBlock(stageData.textureProperty);

            return crate;
        }

        public GameObject GetSelfElumStick(CellSide cellSide, CellEdge cellEdge)
        {
            return GetSelfElumStick(cellSide, cellEdge, currentStageData);
        }

        private GameObject GetSelfElumStick(CellSide cellSide, CellEdge cellEdge, StageDataWithMesh stageData)
        {
            // The field is reused between calls, so it is cleared before the side and the edge set
            // their angles. Example: side Top with edge Left gives (90, 0, 90).
            selfElumStickRotation = vectorZero;

            switch (cellSide)
            {
                case CellSide.Left:
                    break;
                case CellSide.Top:
                    selfElumStickRotation.x = 90;
                    break;
                case CellSide.Right:
                    selfElumStickRotation.y = 270;
                    break;
            }

            switch (cellEdge)
            {
                case CellEdge.Up:
                    break;
                case CellEdge.Down:
                    selfElumStickRotation.z = 180;
                    break;
                case CellEdge.Left:
                    selfElumStickRotation.z = 90;
                    break;
                case CellEdge.Right:
                    selfElumStickRotation.z = 270;
                    break;
            }

            var selfElumStick = selfElumStickPrefab.Spawn();
            selfElumStick.transform.localRotation = Quaternion.Euler(selfElumStickRotation);

            return selfElumStick;
        }

        public StageDataWithMesh GetCurrentStageData()
        {
            return currentStageData;
        }

        public StageDataWithMesh GetPreviousStageData()
        {
            return previousStageData;
        }

        /// <summary>
        /// Builds the cache on demand if it is asked for before Awake has run; an unknown stageType
        /// throws KeyNotFoundException.
        /// </summary>
        public StageDataWithMesh GetStageData(StageType stageType)
        {
            if (stagesCache == null)
            {
                InitThemesCache();
            }

            return stagesCache[stageType];
        }
    }
}
