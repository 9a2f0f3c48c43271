/*
 * A skin group bundles skin prefabs with a start stage, a type and a collect sound. GetRandomSkin
 * picks any entry uniformly, and GetMainSkin returns the entry at mainSkinIndex, which must be a
 * valid index into skins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Themes
{
    [Serializable]
    public class SkinData
    {
        public string name;
        public GameObject skinPrefab;
    }
    
    [Serializable]
    public class SkinGroup
    {
        public string name;
        public StageType skinStartStage;
        public SkinType skinType;
        public AudioClip collectedSound;
        public int mainSkinIndex;
        
        public List<SkinData> skins;
        
        public GameObject GetRandomSkin()
        {
            return skins[UnityEngine.Random.Range(0, skins.Count)].skinPrefab;
        }

        public GameObject GetMainSkin()
        {
            return skins[mainSkinIndex].skinPrefab;
        }
    }
}
