/*
 * Loads and saves the player's progress and the game settings, then publishes both through
 * EventsManager. In Start, player data is read from persistent storage first, with a fresh record
 * using the default skin as fallback, and PlayerDataLoaded is raised at once. A coroutine then
 * waits a frame, loads the settings from resources and copies some coin values into static fields.
 * It raises GameSettingsLoaded and then AllDataLoaded with both objects. The player record is
 * static, so the static save and coin-count methods work from any caller once Start has run; it is
 * also saved when the app pauses or quits.
 */
using TabTale.Plugins.PSDK;

namespace Assets.Scripts.Core
{
	using System.Collections;
	using System.Collections.Generic;
	using Themes;
	using Tools;
	using UnityEngine;

	public class GameDataManager : MonoBehaviour
	{
		[SerializeField] public Themes.SkinsContainer skinsContainer;
		[SerializeField] private TMPro.TMP_Text shareScreenshotBonusValue;
		[SerializeField] private TMPro.TMP_Text shareCollectionScreenshotBonusValue;

		private GameSettingsData gameSettingsData;
		/// <summary>
		/// Static, so it stays null until LoadPlayerData runs; calling GetCollectedCoinsCount or
		/// SavePlayerData before then uses a null record.
		/// </summary>
		private static PlayerData playerData;

		/// <summary>
		/// The JSON manager only reads settings from resources; the PlayerPrefs manager loads and
		/// saves player data.
		/// </summary>
		private static readonly DataManager dataManager =
			new DataManager(DataManager.SerializerType.Json);
		private static readonly DataManager savesDataManager =
			new DataManager(DataManager.SerializerType.PlayerPrefs);

		private const string GameSettingsFileName = "GameSettings";
		private const string PlayerDataFileName = "PlayerData";

		/// <summary>
		/// Filled by LoadSettings one frame after Start; readers before that see 0.
		/// </summary>
		[HideInInspector] public static int chestCoinsValue;
		[HideInInspector] public static int shareScreenshotCoinsBonusAmount;
		[HideInInspector] public static int smallPackOfCoinsGain;
		[HideInInspector] public static int mediumPackOfCoinsGain;
		[HideInInspector] public static int bigPackOfCoinsGain;
		[HideInInspector] public static int coinsForVideo;


		private void Awake()
		{
		}

		private void Start()
		{
			LoadPlayerData();
			LoadGameSettings();
		}

		private void LoadGameSettings()
		{
			StartCoroutine(LoadSettings());
		}

		private IEnumerator LoadSettings()
		{
			// The coroutine resumes on the next frame, after the Start methods of components
			// already in the scene have run, so their subscriptions exist before the settings
			// events are raised.
			yield return null;

			gameSettingsData = dataManager.LoadFromResources<GameSettingsData>(GameSettingsFileName);

			chestCoinsValue = gameSettingsData.chestCoinsValue;
			shareScreenshotCoinsBonusAmount = gameSettingsData.shareScreenshotCoinsBonusAmount;
			smallPackOfCoinsGain = gameSettingsData.smallPackOfCoinsGain;
			mediumPackOfCoinsGain = gameSettingsData.mediumPackOfCoinsGain;
			bigPackOfCoinsGain = gameSettingsData.bigPackOfCoinsGain;
			coinsForVideo = gameSettingsData.coinsForVideo;

			EventsManager.GameSettingsLoaded(gameSettingsData);
			EventsManager.AllDataLoaded(playerData, gameSettingsData);

			// Both share labels show the same bonus, for example "+50" when the setting is 50.
			var screenshotBonusText = string.Format("+{0}", shareScreenshotCoinsBonusAmount);
			shareScreenshotBonusValue.text = screenshotBonusText;
			shareCollectionScreenshotBonusValue.text = screenshotBonusText;

			PsdkSingleton<PsdkWrapper>.Instance.LogEvent("iap_shop_impression", new Dictionary<string, object>{
				{"game_time", PsdkWrapper.GetTimeForLogEvents() / 60}
			});
		}

		private void SaveGameSettings()
		{

		}

		private void LoadPlayerData()
		{
			var success = savesDataManager.TryLoadFromPersistentData(PlayerDataFileName, out playerData);

			// Both a failed load and a load that yields null produce a new record with only the
			// default skin unlocked.
			if (!success || playerData == null) {
				playerData = new PlayerData {
					selectedSkin = skinsContainer.defaultSkin,
					unlockedSkins = new List<SkinType> { skinsContainer.defaultSkin }
				};
			}

			// A loaded record keeps its selectedSkin; only a null or empty unlocked list is
			// replaced.
			if (playerData.unlockedSkins == null ||
			    playerData.unlockedSkins.Count == 0) {
				playerData.unlockedSkins = new List<SkinType> { skinsContainer.defaultSkin };
			}

			EventsManager.PlayerDataLoaded(playerData);
		}

		public static void SavePlayerData()
		{
			savesDataManager.SaveToPersistentData(PlayerDataFileName, playerData);
		}

		/// <summary>
		/// Replaces the record with a default one and saves it, then zeroes four PlayerPrefs flags,
		/// including the key GameController reads to decide on the tutorial, and quits.
		/// Application.Quit does nothing in the Unity Editor.
		/// </summary>
		public void OnClearSavesClick()
		{
			playerData = new PlayerData {
				selectedSkin = skinsContainer.defaultSkin,
				unlockedSkins = new List<SkinType> { skinsContainer.defaultSkin }
			};
			SavePlayerData();

			PlayerPrefs.SetInt("NotifyAboutDailyPrize", 0);
			PlayerPrefs.SetInt("publishing_service/are_ads_disabled", 0);
			PlayerPrefs.SetInt("FirstPrizeReceived", 0);
			PlayerPrefs.SetInt("TutorialPlayedKey", 0);

			Application.Quit();

		}

		public static int GetCollectedCoinsCount()
		{
			return playerData.coinsCollected;
		}

		void OnApplicationPause(bool pause)
		{
			// Saves only when the app goes into the background, not when it resumes.
			if (!pause) return;

			SaveGameSettings();
			SavePlayerData();
		}

		void OnApplicationQuit()
		{
			SaveGameSettings();
			SavePlayerData();
		}
	}
}
