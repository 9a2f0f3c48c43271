/*
 * Holds serializable skin data. SkinShopData is one shop entry with a type and a cost. The
 * SkinsContainer asset holds movement and jump tuning values, a default skin type and the skin
 * groups that FindByType searches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Themes
{
    [Serializable]
    public class SkinShopData
    {
        public string name;
        public SkinType skinType;
        public int cost;
    }

    [CreateAssetMenu(fileName = "SkinsContainer", menuName = "Skins")]
    public class SkinsContainer : ScriptableObject
    {
        public AnimationCurve runningCurve;

        public int runningCubesCount;
        public float runShakePower;

        public float facingRotationSpeed;

        [Space(5)] public AnimationCurve jumpUpCurve;
        public AnimationCurve fallDownCurve;
        public float jumpSpeed;

        [Space(5)] 
        public SkinType defaultSkin;
        
        [Space(10)]
        public List<SkinGroup> skinsData;
        
        public SkinGroup GetDefaultSkinGroup()
        {
            return FindByType(defaultSkin);
        }

        /// <summary>
        /// Returns the first group of the given type. With no match it logs an error and returns
        /// null, so callers must handle null.
        /// </summary>
        public SkinGroup FindByType(SkinType skinType)
        {
            for (var i = 0; i < skinsData.Count; ++i)
            {
                if (skinsData[i].skinType == skinType)
                {
                    return skinsData[i];
                }
            }

            Debug.LogErrorFormat("Failed to find skin group of type {0}", skinType);
            return null;
        }
    }
}
