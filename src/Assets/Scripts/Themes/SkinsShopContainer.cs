/*
 * An asset listing shop entries; FindByType returns the first entry of a skin type, or null when
 * none matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Themes
{
    [CreateAssetMenu(fileName = "SkinsShopContainer", menuName = "Skins Shop items")]
    public class SkinsShopContainer : ScriptableObject
    {
        public List<SkinShopData> skinShopItems;

        public SkinShopData FindByType(SkinType type)
        {
            return skinShopItems.Find(s => s.skinType == type);
        }
    }
}
