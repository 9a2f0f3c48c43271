/*
 * Invokes the stored callback on every physics step in which any collider stays inside this
 * trigger.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class PlayerTriggerStay : MonoBehaviour
    {
        private Action onPlayerStay;

        public void SetOnPlayerStay(Action onPlayerStay)
        {
            this.onPlayerStay = onPlayerStay;
        }

        private void OnTriggerStay(Collider other)
        {
            onPlayerStay();
        }
    }
}
