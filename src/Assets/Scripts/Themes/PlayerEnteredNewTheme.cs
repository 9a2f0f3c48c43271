/*
 * Marks a theme boundary: once this object's world z reaches 0 or below, it raises the next-theme
 * event and deactivates itself, so the event fires once per activation.
 */
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Themes
{
    public class PlayerEnteredNewTheme : MonoBehaviour 
    {
        private Transform transformCache;
        private void Awake()
        {
            transformCache = transform;
        }

        private void Update()
        {
            if (transformCache.position.z <= 0)
            {
                EventsManager.PlayerEnteredNextTheme();
                gameObject.SetActive(false);
            }
        }
    }
}
