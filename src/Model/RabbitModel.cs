/*
 * Groups rabbits by the facility save data they belong to, keyed in a dictionary of lists. A
 * facility's list is created with its first rabbit and dropped when the facility is removed.
 * Recycling removes a rabbit from the list of its FacilityBelongTo, and carry amounts are pushed
 * to every rabbit of one facility.
 */
using System.Collections.Generic;
using Data;
using Framework.Core;
using UnityEngine;

namespace Model
{
    public class RabbitModel : ModelBase
    {
        public override ModelFlag ModelFlag
        {
            get { return ModelFlag.Rabbit; }
        }

        private Dictionary<BuildingPlaceSaveData, List<Rabbit>> allRabbitsInFacilities =
            new Dictionary<BuildingPlaceSaveData, List<Rabbit>>();

        /// <summary>
        /// 获取兔子总数量
        /// </summary>
        public int GetRabbitAmount()
        {
            int amount = 0;
            foreach (var abbits in this.allRabbitsInFacilities)
            {
                // The total is the sum of every facility's list length.
                amount += abbits.Value.Count;
            }
			
            return amount;
        }
		
        /// <summary>
        /// 获取设施里的兔子
        /// </summary>
        public List<Rabbit> GetRabbitList(BuildingPlaceSaveData buildData)
        {
            if (this.allRabbitsInFacilities.TryGetValue(buildData, out List<Rabbit> rabbitList))
            {
                return rabbitList;
            }

            // An unknown facility gives null, not an empty list.
            return null;
        }
		
        /// <summary>
        /// 兔子加入某设施
        /// </summary>
        public void AddRabbitForFacility(BuildingPlaceSaveData buildingData, Rabbit rabbit)
        {
            if (this.allRabbitsInFacilities.TryGetValue(buildingData, out List<Rabbit> rabbitList))
            {
                rabbitList.Add(rabbit);
            }
            else
            {
                this.allRabbitsInFacilities.Add(buildingData, new List<Rabbit>(3) { rabbit });
            }
        }

        /// <summary>
        /// 设施被删掉
        /// </summary>
        public void OnFacilityBeRemoved(BuildingPlaceSaveData buildingData)
        {
            // Only the grouping is dropped; the Rabbit objects themselves are not changed here.
            this.allRabbitsInFacilities.Remove(buildingData);
        }
		
        /// <summary>
        /// 兔子送货完了回收
        /// </summary>
        public void RecycleRabbit(Rabbit rabbit)
        {
            // If the rabbit's facility was already removed, nothing happens. A facility whose last
            // rabbit is recycled keeps an empty list.
            if (this.allRabbitsInFacilities.TryGetValue(rabbit.FacilityBelongTo, out List<Rabbit> rabbitList))
            {
                rabbitList.Remove(rabbit);
            }
        }

        /// <summary>
        /// 设置设施兔子搬运量
        /// </summary>
        public void SetFacilityRabbitCarryAmount(BuildingPlaceSaveData buildingData, int carryAmount)
        {
            // An unknown facility is ignored.
            if (this.allRabbitsInFacilities.TryGetValue(buildingData, out List<Rabbit> rabbitList))
            {
                for (int i = 0; i < rabbitList.Count; i++)
                {
                    rabbitList[i].SetRabbitCarryAmount(carryAmount);
                }
            }
        }
    }
}
