/*
 * Gathers clip-name strings as constants for the audio calls, which take clip names as plain
 * strings.
 */
namespace Framework
{
    public class SoundStatic
    {
        /// <summary>
        /// When passed to PlayMusic, this exact text becomes the key that StopMusic and
        /// GetMusicPlayProgress look up, so those calls need the same constant.
        /// </summary>
        public const string LoadingMusic = "loading音乐";
        public const string CookieFacility_Working = "饼干坊工作";
        public const string StoreHouse_Turntable = "仓库转盘";
        public const string CakeFacility_Working = "蛋糕坊工作";
        public const string ClickFacility_Sound = "点击设施";
        public const string ChickenCoop_BgSound = "鸡舍背景音";
        public const string ChickenCoop_Working = "鸡舍生产";
        public const string BuildingConstruct = "建造设施";
        public const string TruckAnim = "卡车动画";
        public const string WheatField_Working = "麦田工作";
        public const string BreadFacility_Working = "面包坊工作";
        public const string Mill_Idle = "磨坊待机";
        public const string Mill_Working = "磨坊工作";
        public const string MilkFacility_Idle = "牛圈待机";
        public const string MilkFacility_Working = "牛圈生产";
        public const string UpgradeFacAndResearch = "升级设施和研究";
        public const string WaterSource_JL = "水井惊鹿";
        public const string WaterSource_Droplet1 = "水井水滴1";
        public const string WaterSource_Droplet2 = "水井水滴2";
        /// <summary>
        /// All 25 values are distinct, so no two constants name the same clip.
        /// </summary>
        public const string UsualClick = "通用点击";
        public const string CoinAdd = "增加金币";
        public const string SourceNotEnough = "资源不足";
        public const string RabbitShow = "兔子出现";
        public const string Strawbarry_Working = "草莓田工作";
        public const string ItemOutput = "物品产出";
    }
}
