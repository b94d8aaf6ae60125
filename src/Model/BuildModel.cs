/*
 * Tracks the buildings currently under construction as a list of BuildSaveData entries. Each entry
 * records its place as a reference-position index. Position-based lookups convert a grid position
 * to that index through EnvironmentModel, then scan the list and use the first match. UpdateTime
 * advances every entry. Finished entries stay in the list: GetAllBuildCompleteBuilding only
 * reports them, and OnBuildConstructOver removes them.
 */
using System.Collections.Generic;
using Data;
using Framework.Core;
using Framework.NodeUI;
using UnityEngine;

namespace Model
{
    public class BuildModel : ModelBase
    {
        public override ModelFlag ModelFlag
        {
            get { return ModelFlag.Build; }
        }

        /// <summary>
        /// The capacity of 3 is only a starting size; the list grows as needed.
        /// </summary>
        private List<BuildSaveData> allUnderConstructionBuilding = new List<BuildSaveData>(3);

        public BuildModel()
        {
        }

        public BuildModel(Save save)
        {
            BuildDataSave buildSave = save.BuildDataSave;
            // The save's list is used in place of the empty one created by the field initializer.
            this.allUnderConstructionBuilding = buildSave.AllBuildDatas;
        }

        public List<BuildSaveData> AllUnderConstructionBuilding
        {
            get { return this.allUnderConstructionBuilding; }
        }

        public void UpdateTime(float deltaTime)
        {
            for (int i = 0; i < this.allUnderConstructionBuilding.Count; i++)
            {
                this.allUnderConstructionBuilding[i].UpdateTime(deltaTime);
            }
        }

        /// <summary>
        /// Creates an entry from the building's code, the build time cost from buildInfo, the
        /// position index and the place time, then appends it. Callers keep the returned entry so
        /// they can later pass it to OnBuildConstructOver.
        /// </summary>
        public BuildSaveData StartBuildConstruct(BuildingData buildingData, FacilityBuildData buildInfo, int refPosIndex,
            int placeTime)
        {
            BuildSaveData saveData = new BuildSaveData(buildingData.BuildingCode, buildInfo.BuildTimeCost, 0,
                refPosIndex, placeTime);
            this.allUnderConstructionBuilding.Add(saveData);
            return saveData;
        }

        public void OnBuildConstructOver(BuildSaveData saveData)
        {
            // If the entry is not in the list, nothing happens.
            this.allUnderConstructionBuilding.Remove(saveData);
        }

        /// <summary>
        /// Converts both grid positions to indices and moves only the first entry found at the old
        /// index.
        /// </summary>
        public void OnBuildingChangeLayout(Vector2Int preRefPos, Vector2Int finalRefPos)
        {
            int preRefPosIndex = CALRENOFrame.Instance.Model
                .GetModel<EnvironmentModel>(ModelFlag.Environment)
                .GetRefPosIndex(preRefPos);
            int finalRefPosIndex = CALRENOFrame.Instance.Model
                .GetModel<EnvironmentModel>(ModelFlag.Environment)
                .GetRefPosIndex(finalRefPos);
            for (int i = 0; i < this.allUnderConstructionBuilding.Count; i++)
            {
                if (this.allUnderConstructionBuilding[i].BuildRefPosIndex == preRefPosIndex)
                {
                    this.allUnderConstructionBuilding[i].BuildRefPosIndex = finalRefPosIndex;
                    break;
                }
            }
        }

        public void BuildingConstructSpeedUp(Vector2Int refPos, int secondsSpeedUp)
        {
            int refPosIndex = CALRENOFrame.Instance.Model
                .GetModel<EnvironmentModel>(ModelFlag.Environment)
                .GetRefPosIndex(refPos);
            for (int i = 0; i < this.allUnderConstructionBuilding.Count; i++)
            {
                if (this.allUnderConstructionBuilding[i].BuildRefPosIndex == refPosIndex)
                {
                    // A speed-up passes its seconds to the same UpdateTime that normal time uses.
                    // For example, a 60-second speed-up counts like 60 seconds passing, and it
                    // applies only to the first entry at that position.
                    this.allUnderConstructionBuilding[i].UpdateTime(secondsSpeedUp);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns a new list and leaves every entry, complete or not, in the tracked list.
        /// </summary>
        public List<BuildSaveData> GetAllBuildCompleteBuilding()
        {
            List<BuildSaveData> completeBuilding = new List<BuildSaveData>(this.allUnderConstructionBuilding.Count);
            for (int i = 0; i < this.allUnderConstructionBuilding.Count; i++)
            {
                if (this.allUnderConstructionBuilding[i].IsComplete())
                {
                    completeBuilding.Add(this.allUnderConstructionBuilding[i]);
                }
            }

            return completeBuilding;
        }

        public bool IsBuildingUnderConstruction(Vector2Int refPos, out BuildSaveData buildSaveData)
        {
            // An empty list returns early, before the position-to-index conversion.
            if (this.allUnderConstructionBuilding.Count == 0)
            {
                buildSaveData = null;
                return false;
            }

            int refPosIndex = CALRENOFrame.Instance.Model
                .GetModel<EnvironmentModel>(ModelFlag.Environment)
                .GetRefPosIndex(refPos);
            for (int i = 0; i < this.allUnderConstructionBuilding.Count; i++)
            {
                if (this.allUnderConstructionBuilding[i].BuildRefPosIndex == refPosIndex)
                {
                    buildSaveData = this.allUnderConstructionBuilding[i];
                    return true;
                }
            }

            buildSaveData = null;
            return false;
        }

        public BuildSaveData GetBuildSaveData(Vector2Int refPos)
        {
            int refPosIndex = CALRENOFrame.Instance.Model
                .GetModel<EnvironmentModel>(ModelFlag.Environment)
                .GetRefPosIndex(refPos);
            for (int i = 0; i < this.allUnderConstructionBuilding.Count; i++)
            {
                if (this.allUnderConstructionBuilding[i].BuildRefPosIndex == refPosIndex)
                {
                    return this.allUnderConstructionBuilding[i];
                }
            }

            return null;
        }

        public string GetBuildingCodeByRefPos(Vector2Int refPos)
        {
            int refPosIndex = CALRENOFrame.Instance.Model
                .GetModel<EnvironmentModel>(ModelFlag.Environment)
                .GetRefPosIndex(refPos);
            for (int i = 0; i < this.allUnderConstructionBuilding.Count; i++)
            {
                if (this.allUnderConstructionBuilding[i].BuildRefPosIndex == refPosIndex)
                {
                    return this.allUnderConstructionBuilding[i].BuildingCode;
                }
            }

            // string.Empty, rather than null, means no building is under construction at that
            // position.
            return string.Empty;
        }

        public int GetSpecificUnderConstructionBuildingAmount(string buildingCode)
        {
            int amount = 0;
            for (int i = 0; i < this.allUnderConstructionBuilding.Count; i++)
            {
                // Codes are matched by exact string equality.
                if (this.allUnderConstructionBuilding[i].BuildingCode == buildingCode)
                {
                    amount++;
                }
            }

            return amount;
        }

        /// <summary>
        /// Counts entries per building code. For example, the codes A, B, A give {A: 2, B: 1}. An
        /// empty list yields a new empty dictionary, never null.
        /// </summary>
        public Dictionary<string, int> GetAllUnderConstructionBuildingAmount()
        {
            if (this.allUnderConstructionBuilding.Count > 0)
            {
                Dictionary<string, int> totalBuildMap = new Dictionary<string, int>(this.allUnderConstructionBuilding.Count);
                foreach (var saveData in this.allUnderConstructionBuilding)
                {
                    if (totalBuildMap.ContainsKey(saveData.BuildingCode))
                    {
                        totalBuildMap[saveData.BuildingCode]++;
                    }
                    else
                    {
                        totalBuildMap[saveData.BuildingCode] = 1;
                    }
                }

                return totalBuildMap;
            }
            
            return new Dictionary<string, int>(0);
        }
    }
}
