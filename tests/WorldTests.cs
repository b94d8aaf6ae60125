/*
 * Checks buildings placed through GameRun.Build on a saved game: where they stand, how a
 * production facility animates and produces from added materials, how a recycled building's pooled
 * pieces behave when reused, and that destroyed lamps add no light effects when day and night
 * switch. Time passes through the session's Wait, and results are read from PlayerModel,
 * EnvironmentManager and live scene objects.
 */
using Data;
using Framework;
using Framework.Core;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The farm world: a building built through BuildSystem stands on the map and produces.
    /// </summary>
    public class WorldTests
    {
        [Fact]
        public void BuiltMillTakesWheatAndGivesFlourAfterItsWorkClip()
        {
            var session = GameRun.StartSaved(out _);
            var mill = GameRun.Build(session, "F100", 13, 11);

            var building = EnvironmentManager.Instance.GetBuildingCtrl("F100", new Vector2Int(13, 11));
            Assert.IsType<MillFacility>(building);
            // The building's world position must equal the grid-to-world conversion of its cell.
            Assert.Equal(EnvironmentManager.RefPosToWorldPosition(new Vector2Int(13, 11)), building.transform.position);

            var playerModel = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
            // After two units of I002 are added and four seconds pass, the work clip should be
            // playing with nothing produced yet.
            CALRENOFrame.Instance.System.GetSystem<ProductionSystem>(SystemFlag.Production).AddMaterialsToFacility(mill, "I002", 2);
            session.Wait(4);
            var animator = building.GetComponentInChildren<Animator>();
            Assert.Equal("Mill_Work", animator.GetCurrentAnimatorClipInfo(0)[0].clip.name);
            Assert.Equal(0, playerModel.GetFacilityProductRealAmount(mill));

            // Waiting one more WorkDuration from the building data should finish exactly one
            // product and end the work clip.
            session.Wait(DataManager.Instance.GetBuildingData("F100").WorkDuration);
            Assert.Equal(1, playerModel.GetFacilityProductRealAmount(mill));
            Assert.NotEqual("Mill_Work", animator.GetCurrentAnimatorClipInfo(0)[0].clip.name);
        }

        [Fact]
        public void AWheatFieldBuiltAfterAMillWaitingForWheatIsRecycledFillsTheStorehouseWithTheMillsRabbit()
        {
            var session = GameRun.StartSaved(out _);
            GameRun.Build(session, "F100", 13, 11);
            var errors = new System.Text.StringBuilder();
            // Only messages logged as exceptions are collected; every other log type appends an
            // empty string, so any exception fails the final check.
            Application.logMessageReceived += (message, stackTrace, type) => errors.Append(type == LogType.Exception ? message : "");
            GameRun.RecycleInLayoutEditing(session, "F100", 13, 11);

            // The field is built after the mill is recycled, and 40 seconds are allowed for its
            // produce to reach the storehouse.
            GameRun.Build(session, "F002", 10, 11);
            session.Wait(40);

            Assert.True(CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).AllProductInStoreHouse["I002"] > 0);
            // The mill's pooled rabbit, reused by the field, does not resume the tree it was paused in.
            Assert.Equal("", errors.ToString());
        }

        [Fact]
        public void ADestroyedLampLightsNothingAtNight()
        {
            var session = GameRun.StartSaved(out _);
            Object.Destroy(Object.FindObjectOfType<RoadLight>().gameObject);
            // Unity's Object.Destroy takes effect at the end of the frame, so a short wait lets
            // the lamp actually go before the switch.
            session.Wait(0.1f);

            var dayNight = CALRENOFrame.Instance.System.GetSystem<DayNightSystem>(SystemFlag.DayNight);
            dayNight.SwitchDayNight();
            dayNight.SwitchDayNight();
            // No VfxBase named with the LightVFX prefix may exist after the two switches.
            Assert.DoesNotContain(Object.FindObjectsOfType<VfxBase>(), vfx => vfx.name.StartsWith("LightVFX"));
        }
    }
}
