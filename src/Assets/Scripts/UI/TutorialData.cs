/*
 * Serializable record of one tutorial page: a screenshot, a header and a description.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.UI
{
    [Serializable]
    public class TutorialData
    {
        public Sprite screenshot;
        public string tutorialHeader;
        [Multiline] public string tutorialDescription;
    }
}
