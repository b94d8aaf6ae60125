/*
 * Records when the player last went offline and how much offline income has built up. A fresh
 * start uses the current local time and zero income. Loading rebuilds the time from the saved year
 * through second fields.
 */
using System;
using Framework.Core;
using UnityEngine;
using Data;
using System.Numerics;

public class OfflineIncomeModel : ModelBase
{
    public override ModelFlag ModelFlag { get { return ModelFlag.OfflineIncome; } }

    #region 数据属性
    public DateTime LastOfflineDate;
    public BigInteger OfflineIncomeAccu;
    #endregion


    public OfflineIncomeModel() 
    {
        LastOfflineDate = DateTime.Now;
        OfflineIncomeAccu = 0;
    }

    public OfflineIncomeModel(Save save)
    {
        //准备数据引用
        OfflineIncomeDataSave offlineIncomeSave = save.OfflineIncomeDataSave;
        TimeDataSave dateSave = offlineIncomeSave.OfflineDate;

        //写入基础数据
        LastOfflineDate = new DateTime(
            dateSave.Year,
            dateSave.Month,
            dateSave.Day,
            dateSave.Hour,
            dateSave.Minute,
            dateSave.Second
            );

        OfflineIncomeAccu = offlineIncomeSave.OfflineIncomeAccu.Value;
    }

    public void RecordOfflineDate()
    {
        LastOfflineDate = DateTime.Now;
    }

    public void AccumulateOfflineIncome(BigInteger value)
    {
        // BigInteger addition grows as needed, so the running total cannot overflow.
        OfflineIncomeAccu += value;
    }

    public void ClearOfflineIncome()
    {
        OfflineIncomeAccu = 0;
    }
}
