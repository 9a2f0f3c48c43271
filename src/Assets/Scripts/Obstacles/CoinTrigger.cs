/*
 * Handles pickup of coins, big coins and chests: it plays the matching sound, raises the coin
 * event, plays the pickup effect and hides the mesh, then recycles the object a second later.
 * OnEnable shows the mesh again for pooled reuse.
 */
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Player;
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class CoinTrigger : MonoBehaviour, ITriggeredByPlayer
    {
        public CoinType coinType;
        [SerializeField] private MeshRenderer meshRenderer;
        [SerializeField] private PickableItemEffect pickableItemEffect;
        private int coinSound;
        
        private readonly WaitForSeconds delay = new WaitForSeconds(1);

        private void Awake()
        {
            // Resolves the clip id once per instance from the serialized coin type; a type outside
            // these three cases leaves coinSound at 0.
            switch (coinType)
            {
                case CoinType.BigCoin:
                    coinSound = SoundManager.ClipNameToId("BigCoin");
                    break;
                case CoinType.Coin:
                    coinSound = SoundManager.ClipNameToId("Coin");
                    break;
                case CoinType.Chest:
                    coinSound = SoundManager.ClipNameToId("Chest");
                    break;
            }
        }

        private void OnEnable()
        {
            meshRenderer.enabled = true;
        }

        public void OnPlayerEnter()
        {
            // A chest opens only when the player's tower holds at least 10 cubes; with fewer,
            // nothing changes, so a later touch can still open it.
            if (coinType == CoinType.Chest && PlayerTowerController.GetCubesCount() < 10)
            {
                return;
            }

            SoundManager.Play(coinSound);
            EventsManager.CoinCollected(coinType);
            
            pickableItemEffect.PlayPickUpEffect();
            meshRenderer.enabled = false;

            // The delay lets the pickup effect play before the object is returned.
            StartCoroutine(RecycleAfterDelay());
        }

        private IEnumerator RecycleAfterDelay()
        {
            yield return delay;
            gameObject.Recycle();
        }

        public Transform GetTransform()
        {
            return transform;
        }
    }
}
