/*
 * Holds the material stock for producing one product at one placed building and gates each
 * production run on that stock. SetProduct reads the product's material list from the shared data
 * manager into matsNeeded and containMats. AddMaterials then fills containMats, and
 * TryStartProduce checks and deducts one batch scaled by the building's upgrade cost rate and
 * raises the production flag. Complete or ForceStopProduction lowers that flag so the next start
 * can run. A product with no materials leaves both dictionaries null, which the checks treat as
 * nothing needed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Data
{
    public class ProductionTmpData
    {
        public BuildingPlaceSaveData BuildingPlaceSave;

        public string ProductCode;

        /// <summary>
        /// Required quantity per material code for one batch at cost rate 1; null when the product
        /// has no materials.
        /// </summary>
        private Dictionary<string, int> matsNeeded;

        /// <summary>
        /// Current stock per material code; keys match matsNeeded when built here, but a dictionary
        /// passed to SetProduct is kept as given.
        /// </summary>
        private Dictionary<string, int> containMats;

        public Dictionary<string, int> MatsNeeded => matsNeeded;
        public Dictionary<string, int> ContainMats => containMats;

        /// <summary>
        /// True between a successful TryStartProduce and the next Complete or ForceStopProduction;
        /// while true, TryStartProduce refuses to start again.
        /// </summary>
        private bool isSatisfiedMats;
        public bool IsUnderProduction => isSatisfiedMats;

        public ProductionTmpData(BuildingPlaceSaveData buildingPlaceSave, string productCode)
        {
            BuildingPlaceSave = buildingPlaceSave;
            SetProduct(productCode, null);
            isSatisfiedMats = false;
        }

        public ProductionTmpData(BuildingPlaceSaveData buildingPlaceSave, string productCode, Dictionary<string, int> matsContain)
        {
            BuildingPlaceSave = buildingPlaceSave;
            this.SetProduct(productCode, matsContain);
            this.isSatisfiedMats = false;
        }

        public void SetProduct(string productCode, Dictionary<string, int> mats)
        {
            ProductCode = productCode;
            var productData = Framework.DataManager.Instance.GetProductData(productCode);

            // A missing or empty material list makes both dictionaries null rather than empty.
            if (productData.Materials == null || productData.Materials.Length == 0)
            {
                matsNeeded = null;
                containMats = null;
            }
            else
            {
                matsNeeded = new Dictionary<string, int>(productData.Materials.Length);

                if (mats == null)
                {
                    containMats = new Dictionary<string, int>(productData.Materials.Length);

                    for (int i = 0; i < productData.Materials.Length; i++)
                    {
                        // Materials and MateritalsQuantity are paired by index; a material code
                        // repeated in the list keeps the quantity of its last occurrence.
                        matsNeeded[productData.Materials[i]] = productData.MateritalsQuantity[i];
                        containMats[productData.Materials[i]] = 0;
                    }
                }
                else
                {
                    // The caller's dictionary is stored by reference, not copied, so it must hold
                    // every material key or the indexers in the checks below throw
                    // KeyNotFoundException.
                    containMats = mats;

                    for (int i = 0; i < productData.Materials.Length; i++)
                    {
                        matsNeeded[productData.Materials[i]] = productData.MateritalsQuantity[i];
                    }
                }
            }
        }

        public void ForceStopProduction()
        {
            isSatisfiedMats = false;
        }
        /// <summary>
        /// 检查是否满足原材料
        /// </summary>
        /// <returns>满足所有需要的材料则返回true</returns>
        private bool IsSatisfiedAllMats()
        {
            if (matsNeeded == null)
                return true;

            // The cost rate comes from the upgrade entry looked up at BuildingLevel - 1; for
            // example, a need of 2 with cost rate 3 requires at least 6 in stock.
            var upgradeData = Framework.DataManager.Instance.GetFacilityUpgradeData(BuildingPlaceSave.BuildingCode, BuildingPlaceSave.PlaceTime, BuildingPlaceSave.BuildingLevel - 1);
            var costRate = upgradeData.CostRate;
            foreach (var needPair in matsNeeded)
            {
                if (containMats[needPair.Key] < needPair.Value * costRate)
                    return false;
            }

            return true;
        }

        public void AddMaterials(string matCode, int amount)
        {
            // Codes the product does not use, and any product with no materials, are ignored
            // without error.
            if (containMats != null && containMats.ContainsKey(matCode))
            {
                containMats[matCode] += amount;
            }
        }

        public void Complete()
        {
            isSatisfiedMats = false;
        }

        public bool TryStartProduce()
        {
            // A run already in progress blocks a second start, so stock is deducted at most once
            // per run.
            if (isSatisfiedMats)
                return false;

            var upgradeData = Framework.DataManager.Instance.GetFacilityUpgradeData(BuildingPlaceSave.BuildingCode, BuildingPlaceSave.PlaceTime, BuildingPlaceSave.BuildingLevel - 1);
            var costRate = upgradeData.CostRate;

            if (IsSatisfiedAllMats())
            {
                isSatisfiedMats = true;

                if (matsNeeded != null)
                {
                    foreach (var needPair in matsNeeded)
                    {
                        // Deducts the same scaled amount that IsSatisfiedAllMats just checked, so
                        // this step leaves no stock below zero.
                        containMats[needPair.Key] -= needPair.Value * costRate;
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 每种材料都足够3个
        /// </summary>
        public bool IsKeepMaxMats()
        {
            if (matsNeeded == null)
                return true;

            var upgradeData = Framework.DataManager.Instance.GetFacilityUpgradeData(BuildingPlaceSave.BuildingCode, BuildingPlaceSave.PlaceTime, BuildingPlaceSave.BuildingLevel - 1);
            foreach (var needPair in matsNeeded)
            {
                // Same test as IsSatisfiedAllMats but for three batches: a need of 2 at cost rate
                // 1 requires at least 6 in stock.
                if (containMats[needPair.Key] < needPair.Value * 3 * upgradeData.CostRate)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 以需求比计算最缺乏的材料
        /// </summary>
        public string GetNeededMatCode()
        {
            // A null (no materials) or empty containMats returns an empty string.
            var minCode = string.Empty;
            var minRatio = float.MaxValue;
            if (containMats == null)
                return minCode;
            foreach (var pair in containMats)
            {
                // The ratio is stock over per-batch need without the cost rate; stock {a:2, b:1}
                // against need {a:4, b:1} gives 0.5 and 1, so a is returned, and ties keep the
                // first key in iteration order.
                var ratio = (float)pair.Value / matsNeeded[pair.Key];
                if (ratio < minRatio)
                {
                    minRatio = ratio;
                    minCode = pair.Key;
                }
            }
            return minCode;

        }

    }
}
