/*
 * Drives one skin entry in the skin carousel. Player data decides whether it shows the unlocked
 * models or a hidden placeholder group, and the element slides itself between three camera-space
 * points. InitElement must run before Move or SetToCenter, because those read the positions and
 * curve it caches. A scroller calls Move to pick a path, then calls ScrollUpdate every frame with
 * scaled time until the curve run ends. Unlock reveals the unlocked models one at a time, with a
 * sound for each model.
 */
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Sound;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using UnityEngine;
using System.Linq;

namespace Assets.Scripts.UI
{
    public class SkinElement : MonoBehaviour
    {
        public SkinType skinType;
        /// <summary>
        /// Set from loaded player data and by Unlock; SkinScroller reads it to choose between the
        /// buy button and the play button.
        /// </summary>
        [HideInInspector] public bool locked;

        [SerializeField] Transform lockedSkin;
        [SerializeField] Transform unlockedSkin;
        [SerializeField] Transform unlockedSkinHidden;

        private Vector3 leftFromCameraPoint;
        private Vector3 rightFromCameraPoint;
        private Vector3 centralCameraPoint;
        private AnimationCurve scrollCurve;


        /// <summary>
        /// True while a Move is in progress; ScrollUpdate returns at once when it is false.
        /// </summary>
        private bool scroll;
        /// <summary>
        /// Curve input that grows from 0 by scaled delta time; the move ends once it passes 1.
        /// </summary>
        private float scrollElapsed;

        private Vector3 from = Vector3.zero;
        private Vector3 to = Vector3.zero;

        int newSkinAppear = SoundManager.ClipNameToId ("NewSkinAppear");
        WaitForSeconds delayBetweenSkins = new WaitForSeconds (0.2f);

        void Awake ()
        {
            EventsManager.OnPlayerDataLoaded += OnPlayerDataLoaded;
        }

        void OnDisable ()
        {
            EventsManager.OnPlayerDataLoaded -= OnPlayerDataLoaded;
        }

        private void OnPlayerDataLoaded (PlayerData playerData)
        {
            // Locked unless the loaded list contains this skin type, and exactly one of the
            // revealed and hidden groups stays active.
            locked = !playerData.unlockedSkins.Contains (skinType);
            unlockedSkin.gameObject.SetActive (!locked);
            unlockedSkinHidden.gameObject.SetActive (locked);
            
        }

        public void Unlock ()
        {
            locked = false;			
			
            // Every Animator under the unlocked group is switched off first, so the coroutine can
            // turn them back on one at a time.
            Animator[] skins = unlockedSkin.GetComponentsInChildren<Animator> ();
            foreach (Animator skin in skins) {
                skin.gameObject.SetActive (false);
            }
			
            // The group itself becomes active now, but its models stay hidden until
            // ShowSkinOneByOne enables them.
            unlockedSkin.gameObject.SetActive (!locked);
            unlockedSkinHidden.gameObject.SetActive (locked);
			
            StartCoroutine (ShowSkinOneByOne (skins));
        }

        IEnumerator ShowSkinOneByOne (Animator[] skins)
        {
            foreach (Animator skin in skins) {
                
                // Waits 0.2 seconds before each model, including the first; with three models, the
                // last one appears 0.6 seconds after Unlock.
                yield return delayBetweenSkins;

                SoundManager.Play (newSkinAppear);
                skin.gameObject.SetActive (true); 
            }
        }

        public void InitElement (Transform leftFromCameraPoint, Transform rightFromCameraPoint, Transform centralCameraPoint, AnimationCurve scrollCurve)
        {
            this.leftFromCameraPoint = leftFromCameraPoint.position;
            this.rightFromCameraPoint = rightFromCameraPoint.position;
            this.centralCameraPoint = centralCameraPoint.position;
            this.scrollCurve = scrollCurve;
        }

        public void SetToCenter ()
        {
            transform.position = centralCameraPoint;
        }

        public void Move (ScrollSkinElementDirection scrollSkinElementDirection)
        {
            switch (scrollSkinElementDirection) {
                case ScrollSkinElementDirection.FromCenterToLeft:
                    from = centralCameraPoint;
                    to = leftFromCameraPoint;
                    break;
                case ScrollSkinElementDirection.FromCenterToRight:
                    from = centralCameraPoint;
                    to = rightFromCameraPoint;
                    break;
                case ScrollSkinElementDirection.FromLeftToCenter:
                    from = leftFromCameraPoint;
                    to = centralCameraPoint;
                    break;
                case ScrollSkinElementDirection.FromRightToCenter:
                    from = rightFromCameraPoint;
                    to = centralCameraPoint;
                    break;
            }
			
            // When a move interrupts another, it starts from the current position instead of the
            // preset point, so the element does not jump.
            if (scroll) {
                from = transform.position;
            }
			
            scrollElapsed = 0;
            scroll = true;
        }

        public void ScrollUpdate (float deltaTime)
        {		
            if (!scroll) {
                return;
            }

            scrollElapsed += deltaTime;
			
            // LerpUnclamped lets curve values outside 0..1 overshoot the end points. With 0.032
            // added per frame, a run lasts about 32 frames.
            transform.position = Vector3.LerpUnclamped (from, to, scrollCurve.Evaluate (scrollElapsed));
			
            // The last frame evaluates the curve just above 1, so the curve's value there sets the
            // resting position.
            if (scrollElapsed > 1) {
                scroll = false;
                scrollElapsed = 0;
            }
        }

        public void ConfigChild_EditorMethod (SkinGroup skinGroup, string skinName)
        {
        }

        void ResetAnimatorControllers (Animator[] animators, SkinGroup skinGroup)
        {
            // Strips the trailing "Avatar" from each avatar name, so "KnightAvatar" becomes
            // "Knight", and matches the result against skin names in the group.
            int avatarEndingLen = "Avatar".Length;			
            foreach (Animator animator in animators) {
                string avatarName = animator.avatar.name;
                avatarName = avatarName.Remove (avatarName.Length - avatarEndingLen, avatarEndingLen);
                SkinData skin = skinGroup.skins.FirstOrDefault (s => s.name == avatarName);
                // An avatar with no matching skin is logged and left unchanged.
                if (skin == null) {
                    Debug.LogFormat ("Failed to find skin for {0}", avatarName);
                    continue;
                }
				
                // Copies the controller from the first Animator in the skin prefab, and turns on
                // shadow casting for the model's skinned mesh.
                animator.runtimeAnimatorController = skin.skinPrefab.GetComponentInChildren<Animator> ().runtimeAnimatorController;
                SkinnedMeshRenderer skinnedMeshRenderer = animator.GetComponentInChildren<SkinnedMeshRenderer> ();
                skinnedMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            }
        }

        public void ResetTextures (StageDataWithMesh stageData)
        {
            // Applies the stage's material property block to every mesh under the locked group and
            // leaves the unlocked models untouched.
            MeshRenderer[] meshRenderers = lockedSkin.gameObject.GetComponentsInChildren<MeshRenderer> ();
            for (int i = meshRenderers.Length - 1; i >= 0; --i) {
                meshRenderers [i].SetPropertyBlock (stageData.textureProperty);
            }
        }
    }
}
