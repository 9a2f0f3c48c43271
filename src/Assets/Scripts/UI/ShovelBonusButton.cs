/*
 * When a shovel is collected, plays a sound and buries nearby pits by changing their ground type
 * through PitObstacleController.BuryPit. PlayerMapLinker supplies three pit lists from calls with
 * first argument 1, 0 and -1 and a limit of 30; the first list uses Cube6 and the other two use
 * Cube5.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Sound;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class ShovelBonusButton : MonoBehaviour
	{
		private const int shovelMaxDepth = 30;

		[SerializeField] GameObject buryPitSignPrefab;

		PlayerMapLinker playerMapLinker;

		int shovelUsedSound;

		void Awake()
		{
			shovelUsedSound = SoundManager.ClipNameToId("Shovel_Use");

			playerMapLinker = Singleton<PlayerMapLinker>.Instance;

			EventsManager.OnShovelCollected += OnShovelCollected;
		}

		void OnDestroy()
		{
			EventsManager.OnShovelCollected -= OnShovelCollected;
		}

		void OnShovelCollected()
		{
			SoundManager.Play(shovelUsedSound);

			SetBuryPits(playerMapLinker.GetNearToPlayerPits(1, shovelMaxDepth), GroundType.Cube6, true);
			SetBuryPits(playerMapLinker.GetNearToPlayerPits(0, shovelMaxDepth), GroundType.Cube5);
			SetBuryPits(playerMapLinker.GetNearToPlayerPits(-1, shovelMaxDepth), GroundType.Cube5);
		}

		/// <summary>
		/// Null or empty lists do nothing, and pits are processed from last to first. With
		/// checkFirstCube, index 0 always gets Cube3 and indices 1 onward get newGroundType.
		/// </summary>
		void SetBuryPits(List<PitObstacleController> pits, GroundType newGroundType, bool checkFirstCube = false)
		{
			if(pits == null || pits.Count == 0)
			{
				return;
			}

			if (!checkFirstCube)
			{
				for (int i = pits.Count - 1; i >= 0; i--)
				{
					PitObstacleController pit = pits[i];
					pit.BuryPit(newGroundType);
				}

				return;
			}

			pits[0].BuryPit(GroundType.Cube3);

			for (int i = pits.Count - 1; i >= 1; i--)
			{
				PitObstacleController pit = pits[i];
				pit.BuryPit(newGroundType);
			}
		}
	}
}
