/*
 * Serializable stage settings edited as assets, the runtime bundle StageDataWithMesh built from
 * them, and per-stage mesh sets that hand out a ground mesh for a ground type. ThemesPool resolves
 * StageData.meshId against StageMeshData.id and matches TopStuffData to a stage by stageType.
 * GetGroundMesh maps a type or a name prefix to a mesh, picking at random where a type has several
 * variants.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Level;
using UnityEngine;

namespace Assets.Scripts.Themes
{
    [Serializable]
    public class StageData
    {
        public StageType stageType;
        /// <summary>
        /// Matched against StageMeshData.id when ThemesPool builds its cache; an id with no
        /// matching StageMeshData makes that lookup throw.
        /// </summary>
        public int meshId;
        public Texture texture;
        public Texture backgroundTexture;

        public Color backgroundColor;
        public Color pitParticlesColor;
        public Color dustLightParticlesColor;
        public Color dustParticlesColor;
    }

    [Serializable]
    public class TopStuffData
    {
        public string name;
        public StageType stageType;
        public List<Mesh> mesh;
    }

    /// <summary>
    /// Runtime form of one stage, assembled by ThemesPool.InitThemesCache; textureProperty carries
    /// the stage texture so shared prefabs can show it per stage.
    /// </summary>
    public class StageDataWithMesh
    {
        public StageType stageType;
        public StageMeshData mesh;
        public Mesh[] topStuff;
        public MaterialPropertyBlock textureProperty;
        public Texture backgroundTexture;
        public Color backgroundColor;
        public Color pitParticlesColor;
        public Color dustLightParticlesColor;
        public Color dustParticlesColor;

        /// <summary>
        /// Integer Random.Range excludes the upper bound, so the index runs 0..Length-1; topStuff
        /// must not be empty.
        /// </summary>
        public Mesh GetRandomStuff()
        {
            return topStuff[UnityEngine.Random.Range(0, topStuff.Length)];
        }
    }

    [Serializable]
    public class StageMeshData
    {
        public string themeStageName;
        public int id;
        [Space(2)] public Mesh[] cubes2;
        public Mesh[] cubes3;
        public Mesh[] cubes6;
        public Mesh cube5;
        public Mesh cube8;

        /// <summary>
        /// A cubes6 mesh counts as difficult unless its name ends in this character.
        /// </summary>
        [NonSerialized] private const char NotDifficultMesh = '1';
        /// <summary>
        /// Static, so the alternation state is shared by every StageMeshData instance and survives
        /// stage changes.
        /// </summary>
        [NonSerialized] private static bool prevMeshWasDifficult;

        public Mesh GetGroundMesh(GroundType groundType)
        {
            switch (groundType)
            {
                case GroundType.Cube2:
                    return GetRandomMesh(cubes2);
                case GroundType.Cube3:
                    return GetRandomMesh(cubes3);
                case GroundType.Cube6:
                    return GetSpecificRandomMesh(cubes6);
                case GroundType.Cube5:
                    return cube5;
                case GroundType.Cube8:
                    return cube8;
                default:
                    Debug.LogError("missing groundType " + groundType);
                    return GetRandomMesh(cubes2);
            }
        }

        /// <summary>
        /// Only the first five characters are compared, so a name such as "Cube6_2" resolves as
        /// Cube6; names shorter than five characters make Substring throw.
        /// </summary>
        public Mesh GetGroundMesh(string meshName)
        {
            meshName = meshName.Substring(0, 5);
            switch (meshName)
            {
                case "Cube2":
                    return GetGroundMesh(GroundType.Cube2);
                case "Cube3":
                    return GetGroundMesh(GroundType.Cube3);
                case "Cube6":
                    return GetGroundMesh(GroundType.Cube6);
                case "Cube5":
                    return GetGroundMesh(GroundType.Cube5);
                case "Cube8":
                    return GetGroundMesh(GroundType.Cube8);
                default:
                    Debug.LogError("missing mesh " + meshName);
                    return GetRandomMesh(cubes2);
            }
        }

        private static Mesh GetRandomMesh(Mesh[] meshes)
        {
            return meshes[UnityEngine.Random.Range(0, meshes.Length)];
        }

        /// <summary>
        /// After a difficult pick, the next call returns meshes[0] and clears the flag. Example: a
        /// pick named "Cube6_3" ends in '3', so it sets the flag, and the following call yields
        /// meshes[0] without a random draw.
        /// </summary>
        private static Mesh GetSpecificRandomMesh(Mesh[] meshes)
        {
            if (prevMeshWasDifficult)
            {
                prevMeshWasDifficult = false;
                return meshes[0];
            }

            var mesh = meshes[UnityEngine.Random.Range(0, meshes.Length)];
            if (mesh.name[mesh.name.Length - 1] != NotDifficultMesh)
            {
                prevMeshWasDifficult = true;
            }

            return mesh;
        }
    }
}
