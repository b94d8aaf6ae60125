using Data;
using Framework;
using Framework.Core;
using UnityEngine;

namespace View
{
    /// <summary>
    /// Passes production changes to the facility on the map: work starts and stops, and the
    /// materials and products it shows.
    /// </summary>
    public class ProductionView : ViewBase
    {
        public override ViewFlag ViewFlag => ViewFlag.Production;

        /// <summary>
        /// Shows the product amount the player sees, which may differ from the real stock.
        /// </summary>
        public void OnUpdateFacilityProduct(UsualProductionalFacility facility, BuildingPlaceSaveData buildingData)
        {
            int amount = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetFacilityProductShowToPlayerAmount(buildingData);
            facility.UpdateProduct(buildingData.ProductCode, amount);
        }

        public void OnUpdateFacilityProduct(BuildingPlaceSaveData buildingData)
        {
            OnUpdateFacilityProduct(GetFacility(buildingData), buildingData);
        }

        /// <summary>
        /// The materials for this batch are already taken, so the shelves are shown again before
        /// the work starts.
        /// </summary>
        public void OnFacilityStartProduce(UsualProductionalFacility facility, BuildingPlaceSaveData buildingData, float efficiency)
        {
            OnUpdateFacilityMaterials(facility, buildingData);
            facility.StartProduction(efficiency);
        }

        public void OnFacilityStopProduce(UsualProductionalFacility facility)
        {
            facility.StopProduction();
        }

        public void OnUpdateFacilityMaterials(UsualProductionalFacility facility, BuildingPlaceSaveData buildingData)
        {
            facility.UpdateMaterials(CALRENOFrame.Instance.Model.GetModel<ProductionModel>(ModelFlag.Production).GetFacilityMaterials(buildingData));
        }

        public void OnFacilityChangeFormula(BuildingPlaceSaveData buildingData)
        {
            UsualProductionalFacility facility = GetFacility(buildingData);
            facility.OnFacilityChangeFormula(buildingData.ProductCode);
            OnUpdateFacilityMaterials(facility, buildingData);
        }

        private UsualProductionalFacility GetFacility(BuildingPlaceSaveData buildingData)
        {
            Vector2Int refPos = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(buildingData);
            return (UsualProductionalFacility)Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(buildingData.BuildingCode, refPos);
        }
    }
}
