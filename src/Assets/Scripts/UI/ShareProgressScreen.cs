/*
 * Fills the collection window each time it is enabled: one image slot per entry in the
 * ProgressData asset, showing the unlocked icon, or the locked icon with a "?" label, plus the
 * collection counts. It then tells ShareCollection whether more skins are unlocked than at the
 * last opening. Player data arrives through OnPlayerDataLoaded and must be set before the first
 * enable.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Themes;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    [Serializable]
    public class ProgressIconsData
    {
        public string name;
        public SkinType skinType;
        public Sprite icon;
        public Sprite iconLocked;
    }

    [CreateAssetMenu(fileName = "ProgressData", menuName = "ProgressData")]
    public class ProgressDataContainer : ScriptableObject
    {
        /// <summary>
        /// Entry i fills progressImages[i], so the screen needs at least as many images as entries.
        /// </summary>
        public ProgressIconsData[] progressIcons;
    }

    public class ShareProgressScreen : MonoBehaviour
    {
        [SerializeField] TMP_Text bestScoreText;
        [SerializeField] TMP_Text collectionTextTop;

        [SerializeField] Image[] progressImages;
        [SerializeField] Sprite locked;
        [SerializeField] ProgressDataContainer progressDataContainer;

        [SerializeField] ShareCollection shareCollection;

        PlayerData playerData;
		/// <summary>
		/// -1 makes the first opening count as a change even with nothing unlocked. Example: 3
		/// unlocked on the first open gives true; 3 again gives false; 4 gives true.
		/// </summary>
		int previouslyUnlocked = -1;

		private void OnEnable()
        {
            PrepareWindow();
        }

        void PrepareWindow()
        {
            // The displayed counts come from unlockedSkins.Count, while the loop below counts only
            // skins listed in the asset.
            bestScoreText.text = string.Format("My collection {0}/{1}", playerData.unlockedSkins.Count, progressDataContainer.progressIcons.Length);
            collectionTextTop.text = string.Format("{0}/{1}", playerData.unlockedSkins.Count, progressDataContainer.progressIcons.Length);

			int unlocked = 0;
            for (int i = 0; i < progressDataContainer.progressIcons.Length; i++)
            {
                ProgressIconsData critter = progressDataContainer.progressIcons[i];

				bool hasSkin = playerData.unlockedSkins.Contains(critter.skinType);
                progressImages[i].sprite = hasSkin ? critter.icon : critter.iconLocked;
                progressImages[i].GetComponentInChildren<TMP_Text>().text = hasSkin ? string.Empty : "?";

				if (hasSkin)
					unlocked++;
            }

			bool changed = unlocked > previouslyUnlocked;
			previouslyUnlocked = unlocked;
            shareCollection.CollectionChanged(changed);
        }

        public void OnPlayerDataLoaded(PlayerData playerData)
        {
            this.playerData = playerData;
        }
    }
}
