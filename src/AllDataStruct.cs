/*
 * Plain serializable records for the game's data tables. Each row class is paired with an All*
 * wrapper whose only field is an AllDatas list of rows, so a whole table can be read as one
 * object. The classes hold no logic, and costs and values that may grow large use BigInt.
 */
using System.Collections.Generic;
using System;
using Framework; 

[Serializable]
public class BuildingData
{
	public string BuildingCode;
	public BuildingType BuildingType;
	public string ProductCode;
	public string NameKey;
	public string DesKey;
	public string BuildingIcon;
	/// <summary>
	/// CameraController.FocusRefPos reads this as the footprint in cells, index 0 along X and index
	/// 1 along Z, so it needs at least two entries.
	/// </summary>
	public int[] PlaceData;
	public int UnlockLevel;
	public bool CanLayout;
	public int InitRabbitAmount;
	public string RabbitPrefab;
	public float WorkDuration;
	public int BaseProductKeep;

}


[Serializable]
public class AllBuildingData
{
	/// <summary>
	/// Starts as an empty list, so a wrapper built with new has zero rows rather than a null list.
	/// </summary>
	public List<BuildingData> AllDatas = new List<BuildingData>();
}


[Serializable]
public class FacilityUpgradeData
{
	public string BuildingCode;
	public int PlaceTime;
	public int BuildingStage;
	public BigInt CoinConsume;
	public int CostRate;
	public int WorkRate;
	public int FacilityRabAmount;
	public int RabbitCarryAmount;
	public int ProductKeep;
	public int facRate;
	public int para;

}


[Serializable]
public class AllFacilityUpgradeData
{
	public List<FacilityUpgradeData> AllDatas = new List<FacilityUpgradeData>();
}


[Serializable]
public class FarmLevel
{
	public int facRate;
	public int foodRate;
	public string[] rewardType;
	public int[] rewardNumber;

}


[Serializable]
public class AllFarmLevel
{
	public List<FarmLevel> AllDatas = new List<FarmLevel>();
}


[Serializable]
public class ProductData
{
	public string ProductCode;
	public ProductType ProductType;
	public string NameKey;
	public string IconName;
	public string[] Materials;
	public int[] MateritalsQuantity;
	public int SingleOutputQuantity;
	public int Value;
	public int RabbitPickAnimLayer;

}


[Serializable]
public class AllProductData
{
	public List<ProductData> AllDatas = new List<ProductData>();
}


[Serializable]
public class FacilityBuildData
{
	public string BuildingCode;
	public BigInt BuildPrice;
	public int BuildTimeCost;
	public int facRate;

}


[Serializable]
public class AllFacilityBuildData
{
	public List<FacilityBuildData> AllDatas = new List<FacilityBuildData>();
}


[Serializable]
public class FormulaLevelData
{
	public ProductType ProductType;
	public BigInt CoinConsume;
	public BigInt ProductValue;

}


[Serializable]
public class AllFormulaLevelData
{
	public List<FormulaLevelData> AllDatas = new List<FormulaLevelData>();
}


[Serializable]
public class MusicBoxData
{
	public string MusicName;
	public string IconName;
	public int DiamondNeed;

}


[Serializable]
public class AllMusicBoxData
{
	public List<MusicBoxData> AllDatas = new List<MusicBoxData>();
}


[Serializable]
public class MissionData
{
	public int TaskType;
	public string[] para;
	public string RewardType;
	public BigInt TaskReward;

}


[Serializable]
public class AllMissionData
{
	public List<MissionData> AllDatas = new List<MissionData>();
}


