/*
 * Asset holding the editable lists of stage settings, mesh sets and top-stuff meshes that
 * ThemesPool reads at startup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Themes
{
    [CreateAssetMenu(fileName = nameof(ThemesContainer), menuName = "Themes")]
    public class ThemesContainer : ScriptableObject
    {
        public List<StageData> stages;
        public List<StageMeshData> meshes;
        public List<TopStuffData> topStuff;
    }
}
