/*
 * Holds plain data with no logic. GameSettingsData is read from the GameSettings JSON resource by
 * GameDataManager. PlayerData is the saved progress record, and the remaining types describe
 * obstacles and chunk contents.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using TabTale.Plugins.PSDK;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Core
{
	/// <summary>
	/// All values are read from the JSON resource, and this code applies no defaults or range
	/// checks to them.
	/// </summary>
	[Serializable]
	public class GameSettingsData
	{
		public float startSpeed;
		public float increaseSpeedRate;
		public float increaseSpeedEverySeconds;
		public float strafeSpeed;
		public float strafeSensetive;
		public int cubesMaxPerChunk;
		public float cubesDistribution;
		public int coinsMaxPerChunk;
		public float coinsDistribution;
		public int chestMaxPerChunk;
		public float chestDistribution;
		public int chestCoinsValue;
		public int rollingObstaclesMaxPerChunk;
		public float rollingObstaclesDistribution;
		public int trapObstaclesMaxPerChunk;
		public float trapObstaclesDistribution;
		public int shovelBonusMaxPerChunk;
		public float shovelBonusDistribution;
		public int ghostMaxPerChunk;
		public float ghostBonusDistribution;
		public int slowMotionBonusMaxPerChunk;
		public float slowMotionBonusDistribution;
		public float slowMotionBonusDuration;
		public float slowMotionValue;
		public int tryKeepPlayerLivesMin;
		public float extraLivePossibility;
		public int reviveForGoldCost;
		public List<float> difficultyStageDurationsInSec;
		public int difficultyStepIncrement;
		public int prizeRestorePeriodInHours;
		public int prizeCoinsAmount;
		public int firstPrizeCoinsAmount;
		/// <summary>
		/// GameDataManager copies chestCoinsValue, this field, the three pack gains and
		/// coinsForVideo into static fields once the settings load.
		/// </summary>
		public int shareScreenshotCoinsBonusAmount;
		public int smallPackOfCoinsGain;
		public int mediumPackOfCoinsGain;
		public int bigPackOfCoinsGain;
		public int coinsForVideo;
	}

	[Serializable]
	public class ObstacleData
	{
		public int position;
		public int width;
		public int depth;
		public bool active;
	}

	/// <summary>
	/// Unlike the other types, this one is not marked Serializable, so Unity's serializer does not
	/// include it in saved or inspected data.
	/// </summary>
	public class ChunkParameters
	{
		public int minDifficulty;
		public int maxDifficulty;
		public int cubesAmount;
		public int coinsAmount;
		public int chestAmount;
		public int obstaclesAmount;
		public int rollingObstaclesAmount;
		public int trapObstaclesAmount;
		public int shovelBonusAmount;
		public int slowMotionBonusAmount;
		public int ghostBonusAmount;
	}

	/// <summary>
	/// Saved through the PlayerPrefs-backed DataManager under the "PlayerData" name. On load, a
	/// null or empty unlockedSkins list is replaced with one holding the default skin.
	/// </summary>
	[Serializable]
	public class PlayerData
	{
		public SkinType selectedSkin;
		public List<SkinType> unlockedSkins;
		public int coinsCollected;
		public float distanceRecord;
		public string LastPrizeOpenedDate;
	}
}
