/*
 * Asset, created from the asset menu, that holds an array of tutorial pages.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    [CreateAssetMenu(fileName = "TutorialData", menuName = "TutorialData")]
    public class TutorialDataContainer : ScriptableObject
    {
        public TutorialData[] tutorialData;
    }
}
