/*
 * Holds no state of its own: each method makes one call into the RabbitManager singleton, or into
 * MainTopUI for the rabbit total. Any order between adding, hiding, resuming and recycling rabbits
 * is therefore kept by the callers and the manager, not here.
 */
using Data;
using Framework;
using UnityEngine;
using Framework.Core;

namespace View
{
    /// <summary>
    /// Puts the facilities' rabbits on the map through RabbitManager and shows their total in
    /// MainTopUI.
    /// </summary>
    public class RabbitView : ViewBase
    {
        public override ViewFlag ViewFlag => ViewFlag.Rabbit;

        /// <summary>
        /// In layout mode the rabbit waits hidden until ShowAndResumeRabbitsBehaviour.
        /// </summary>
        public Rabbit AddRabbitForFacility(BuildingPlaceSaveData buildingData, bool isInLayoutPattern, bool isShowVfx)
        {
            // The manager gets the inverse of isInLayoutPattern, so a rabbit added outside layout
            // mode starts shown and active.
            Rabbit rabbit = Singleton<RabbitManager>.Instance.AddRabbit(buildingData, !isInLayoutPattern);
            if (isShowVfx)
            {
                // The effect plays at the new rabbit's position, so a null return from AddRabbit
                // would throw here when isShowVfx is true.
                Singleton<VFXManager>.Instance.ShowVFX("UpgradeVFX", rabbit.transform.position);
            }
            return rabbit;
        }

        public void UpdateRabbitAmount(int amount)
        {
            // The null-conditional call skips the update silently when GetView gives null; the
            // amount is not stored for later.
            SingletonDontDestroy<UIManager>.Instance.GetView<MainTopUI>("MainTopUI")?.UpdateRabbitAmount(amount);
        }

        public void OnFacilityBeRemoved(BuildingPlaceSaveData buildingData)
        {
            // Recycles by the facility's save data, unlike RecycleRabbit, which takes the Rabbit
            // object itself.
            Singleton<RabbitManager>.Instance.RecycleRabbit(buildingData);
        }

        public void RecycleRabbit(Rabbit rabbit)
        {
            Singleton<RabbitManager>.Instance.RecycleRabbit(rabbit);
        }

        public void HideAndPauseAllRabbitsBehaviour()
        {
            Singleton<RabbitManager>.Instance.HideAndPauseAllRabbitsBehaviour();
        }

        public void ShowAndResumeRabbitsBehaviour()
        {
            Singleton<RabbitManager>.Instance.ShowAndResumeRabbitsBehaviour();
        }

        public void EndAllRabbitsMoveStatus()
        {
            Singleton<RabbitManager>.Instance.EndAllRabbitsMoveStatus();
        }
    }
}
