using System.Collections.Generic;
using Data;
using Framework;
using Framework.Core;
using Model;
using UnityEngine;

namespace View
{
    /// <summary>
    /// Shows each building under construction as a construction hint with a build timer, from the
    /// start of construction until it is over.
    /// </summary>
    public class BuildView : ViewBase
    {
        public override ViewFlag ViewFlag => ViewFlag.Build;

        private Dictionary<BuildSaveData, ConstructionHint> allConstructionHints = new Dictionary<BuildSaveData, ConstructionHint>();

        /// <summary>
        /// Shows the constructions read from the save.
        /// </summary>
        public void LoadAllBuilding()
        {
            var buildModel = CALRENOFrame.Instance.Model.GetModel<BuildModel>(ModelFlag.Build);
            var environmentModel = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);
            for (int i = 0; i < buildModel.AllUnderConstructionBuilding.Count; i++)
            {
                BuildSaveData saveData = buildModel.AllUnderConstructionBuilding[i];
                StartBuildConstruct(DataManager.Instance.GetBuildingData(saveData.BuildingCode), saveData, environmentModel.GetRefPos(saveData.BuildRefPosIndex));
            }
        }

        /// <summary>
        /// The hint prefab is picked by footprint, e.g. "3x2" for a 3 by 2 building, and stands
        /// on the map as an obstacle.
        /// </summary>
        public void StartBuildConstruct(BuildingData buildingData, BuildSaveData buildSaveData, Vector2Int refPos)
        {
            ConstructionHint hint = Singleton<FactoryManager>.Instance.ConstructionHintFactory.GetInstance(GetHintName(buildingData), Singleton<EnvironmentManager>.Instance.transform);
            hint.SetPosition(refPos);
            Singleton<NavMeshBaker>.Instance.AddNavMeshBuildSource(hint.NavMeshBuildingData, false);
            Singleton<WorldUIManager>.Instance.ShowBuildTimeUI(hint, buildingData, buildSaveData);
            allConstructionHints.Add(buildSaveData, hint);
        }

        /// <summary>
        /// A build with no construction time never had a hint, so only the timer call is made.
        /// </summary>
        public void OnBuildConstructOver(BuildSaveData buildSaveData)
        {
            Singleton<WorldUIManager>.Instance.EndShowBuildTimeUI(buildSaveData);
            if (allConstructionHints.TryGetValue(buildSaveData, out ConstructionHint hint))
            {
                allConstructionHints.Remove(buildSaveData);
                Singleton<NavMeshBaker>.Instance.RemoveNavMeshBuildSource(hint.NavMeshBuildingData, false);
                Singleton<FactoryManager>.Instance.ConstructionHintFactory.RecycleInstance(hint, GetHintName(DataManager.Instance.GetBuildingData(buildSaveData.BuildingCode)));
            }
        }

        private string GetHintName(BuildingData buildingData)
        {
            return buildingData.PlaceData[0] + "x" + buildingData.PlaceData[1];
        }
    }
}
