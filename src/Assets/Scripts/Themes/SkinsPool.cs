/*
 * Holds the applied skin group, spawns player cubes from it and animates cubes the player loses.
 * Awake links to the level generator, the transitions generator and the themes pool. The
 * player-data event stores the data and applies its skin, and later skin-applied events record the
 * new choice in that data. Lost cubes are reparented under the transitions root or the level root,
 * moved by coroutines and recycled after fixed delays. A restart stops every pending coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Themes
{
    public class SkinsPool : Singleton<SkinsPool>
    {
        [SerializeField] public SkinsContainer skinsContainer;

        /// <summary>
        /// Set by ApplySelectedSkin and read by the spawn methods and GetOnCollectedSound, so a
        /// skin must be applied before these run.
        /// </summary>
        private SkinGroup selectedSkinData;
        private LevelGenerator levelGenerator;
        private Transform levelRoot;
        private Transform transitionsRoot;
        private ThemesPool themesPool;
        
        private PlayerData playerData;

        private Coroutine fallCoroutine;

        private readonly Quaternion facingToCamera = new Quaternion(0, 180f, 0, 0);
        
        /// <summary>
        /// Cached waits shared by the coroutines: 5 seconds before recycling and 2 seconds after a
        /// fall lands.
        /// </summary>
        private readonly WaitForSeconds delay = new WaitForSeconds(5f);
        private readonly WaitForSeconds afterFallDelay = new WaitForSeconds(2f);
        private readonly Vector3 cubeRotateAround = new Vector3(0, 1, 0.5f);

        private void Awake()
        {
            levelGenerator = LevelGenerator.Instance;
            levelRoot = levelGenerator.transform;
            transitionsRoot = FindObjectOfType<TransitionsGenerator>().transform;
            themesPool = ThemesPool.Instance;
            EventsManager.OnRestart += StopAllCoroutines;
            EventsManager.OnPlayerDataLoaded += OnPlayerDataLoaded;
            EventsManager.OnSkinApplied += ApplySelectedSkin;
            EventsManager.OnSkinSelected += ChangeBackgroundColor;
        }

        private void OnPlayerDataLoaded(PlayerData playerData)
        {
            this.playerData = playerData;
            ApplySelectedSkin(playerData.selectedSkin);
        }

        private void OnDisable()
        {
            EventsManager.OnRestart -= StopAllCoroutines;
            EventsManager.OnPlayerDataLoaded -= OnPlayerDataLoaded;
            EventsManager.OnSkinApplied -= ApplySelectedSkin;
            EventsManager.OnSkinSelected -= ChangeBackgroundColor;
        }

        private void ApplySelectedSkin(SkinType skinType)
        {
            // Writes into playerData, so OnPlayerDataLoaded must have run first. The themes pool
            // receives the group's start stage each time.
            playerData.selectedSkin = skinType;
            selectedSkinData = skinsContainer.FindByType(skinType);
            themesPool.OnNewSkinSelected(selectedSkinData.skinStartStage);
        }

        private void ChangeBackgroundColor(SkinType skinType)
        {
            // Runs on selection and only updates the themes pool from the chosen group's start
            // stage. The applied skin and the player data stay unchanged.
            var skinData = skinsContainer.FindByType(skinType);
            themesPool.OnNewSkinSelected(skinData.skinStartStage);
        }

        public AudioClip GetOnCollectedSound()
        {
            return selectedSkinData.collectedSound;
        }

        public GameObject SpawnFirstPlayerCube(Transform parent)
        {
            // The first cube always uses the group's main skin; the other spawn methods pick a
            // random skin from the group.
            return selectedSkinData.GetMainSkin().Spawn(parent);
        }

        public GameObject SpawnPlayerCube(Transform parent)
        {
            return selectedSkinData.GetRandomSkin().Spawn(parent);
        }

        public GameObject SpawnCollectablePlayerCube(Transform parent, Vector3 position)
        {
            return selectedSkinData.GetRandomSkin().Spawn(parent, position, facingToCamera);
        }

        public void FallAndRotateCube(Transform lostCube, bool recycleCube = true)
        {
            var cubeLocalPos = transitionsRoot.InverseTransformPoint(lostCube.position);
            lostCube.transform.SetParent(transitionsRoot);
            lostCube.localPosition = cubeLocalPos;
            StartCoroutine(FallAndRotate(lostCube, recycleCube));
        }

        public void LeaveLostCube(Transform lostCube, bool recycleCube = true)
        {
            var cubeLocalPos = transitionsRoot.InverseTransformPoint(lostCube.position);

            // Truncates the local z toward zero to a whole unit, so 4.7 becomes 4 and -2.3 becomes
            // -2.
            cubeLocalPos.z = (int) cubeLocalPos.z;

            lostCube.transform.SetParent(transitionsRoot);
            lostCube.localPosition = cubeLocalPos;

            if (recycleCube)
                StartCoroutine(RecycleLater(lostCube.gameObject));
        }

        public void FallLostCube(Transform lostCube, Vector3 targetPosition, bool recycleCube = true)
        {
            lostCube.SetParent(levelRoot);

            // The target is converted into level-root space, matching the cube's new parent, and
            // lowered by half a unit.
            targetPosition = levelRoot.InverseTransformPoint(targetPosition);
            targetPosition.y -= 0.5f;
            // Only the latest fall is kept, so StopFallOnRevive stops that one while earlier falls
            // keep running.
            fallCoroutine = StartCoroutine(FallCube(lostCube, targetPosition, recycleCube));
        }

        public void StopFallOnRevive()
        {
            if (fallCoroutine != null)
                StopCoroutine(fallCoroutine);
        }

        #region Private methods

        private IEnumerator RecycleLater(GameObject gameObjectToRecycle)
        {
            yield return delay;
            gameObjectToRecycle.Recycle();
        }

        /// <summary>
        /// t rises by four times deltaTime, so the move takes about a quarter second. The cube then
        /// waits 2 seconds and, when recycled, another 5 inside RecycleLater, about 7.25 seconds in
        /// all.
        /// </summary>
        private IEnumerator FallCube(Transform cube, Vector3 targetPos, bool recycleCube)
        {
            var startPos = cube.localPosition;
            float t = 0;
            while (t < 1.0f)
            {
                cube.localPosition = Vector3.Lerp(startPos, targetPos, t);
                yield return null;
                t += Time.deltaTime * 4;
            }

            cube.localPosition = targetPos;
            yield return afterFallDelay;
            if (cube.gameObject == null)
                yield break;

            if (!recycleCube)
                yield break;
            yield return RecycleLater(cube.gameObject);
        }

        /// <summary>
        /// flyDir is the local position with z flipped and y raised by 175, then normalized, so the
        /// cube flies mostly upward: (1, 0, 10) becomes (1, 175, -10), about (0.006, 0.998,
        /// -0.057). Each frame adds flyDir times t and spins t times 150 degrees, so both speed up
        /// until t reaches 1 after about two thirds of a second.
        /// </summary>
        private IEnumerator FallAndRotate(Transform cube, bool recycleCube)
        {
            var flyDir = cube.localPosition;
            flyDir.z *= -1;
            flyDir.y += 175;
            flyDir = flyDir.normalized;

            float t = 0;
            while (t < 1)
            {
                cube.transform.localPosition +=  flyDir * t;
                cube.transform.Rotate(cubeRotateAround, t * 150);
                yield return null;
                t += Time.deltaTime * 1.5f;
            }

            if (!recycleCube)
                yield break;
            yield return RecycleLater(cube.gameObject);
        }

        #endregion Private methods
    }
}
