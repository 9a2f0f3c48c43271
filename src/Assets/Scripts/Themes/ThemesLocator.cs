/*
 * Static entry point that forwards every call to the ThemesPool registered through Provide, so
 * other code can reach the pool without holding a reference to it. ThemesPool registers itself in
 * Awake; until then service is null and every forwarding call throws a NullReferenceException.
 * Overloads that take a StageDataWithMesh build pieces for the stage passed in rather than the
 * current one.
 */
using Assets.Scripts.Level;
using UnityEngine;

namespace Assets.Scripts.Themes
{
    public class ThemesLocator
    {
        private static ThemesPool service;
        
        public static void Provide(ThemesPool providedService)
        {
            service = providedService;
        }

        public static GameObject GetGround(GroundType groundType)
        {
            return service.GetGround(groundType);
        }

        public static GameObject GetGround(GroundType groundType, StageDataWithMesh stageData)
        {
            return service.GetGround(groundType, stageData);
        }

        public static GameObject GetGroundWithShadow(GroundType groundType)
        {
            return service.GetGroundWithShadow(groundType);
        }

        public static GameObject GetGroundWithShadow(GroundType groundType, StageDataWithMesh stageData)
        {
            return service.GetGroundWithShadow(groundType, stageData);
        }

        public static GameObject GetPreviousStageGround(GroundType groundType)
        {
            return service.GetPreviousStageGround(groundType);
        }

        public static GameObject GetStuff()
        {
            return service.GetStuff();
        }

        public static GameObject GetPreviousStageStuff()
        {
            return service.GetPreviousStageStuff();
        }

        /// <summary>
        /// Unlike the parameterless overload, this one builds the piece from the stage data passed
        /// in, not from the pool's previous stage.
        /// </summary>
        public static GameObject GetPreviousStageStuff(StageDataWithMesh stageData)
        {
            return service.GetStuff(stageData);
        }

        /// <summary>
        /// Each call moves the pool on to the next stage in its order; see ThemesPool.ChangeStage.
        /// </summary>
        public static void ChangeStage()
        {
            service.ChangeStage();
        }

        public static bool IsCurrentTheme(StageType stageType)
        {
            return service.IsCurrentTheme(stageType);
        }

        public static GameObject GetSelfElumStick(CellSide cellSide, CellEdge cellEdge)
        {
            return service.GetSelfElumStick(cellSide, cellEdge);
        }

        public static StageDataWithMesh GetCurrentStageData()
        {
            return service.GetCurrentStageData();
        }

        public static StageDataWithMesh GetPreviousStageData()
        {
            return service.GetPreviousStageData();
        }
    }
}
