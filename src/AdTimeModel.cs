/*
 * Records when the coin ad and the Dia ad were last reset. The constructor backdates both by
 * AdCoolDown seconds, so a cooldown check against Now finds them already elapsed.
 */
using Data;
using Framework;
using Framework.Core;
using System;

using UnityEngine;

public class AdTimeModel : ModelBase
{
    public DateTime CoinAdTimeRecord;
    public DateTime DiaAdTimeRecord;
    public override ModelFlag ModelFlag => ModelFlag.AdTime;

    public AdTimeModel()
    {
        CoinAdTimeRecord = DateTime.Now-new TimeSpan(0,0, DataManager.Instance.SValue.AdCoolDown);
        DiaAdTimeRecord = DateTime.Now - new TimeSpan(0, 0, DataManager.Instance.SValue.AdCoolDown);
    }

    public void ResetCoinTimeRecord()
    {
        CoinAdTimeRecord=DateTime.Now;
    }
    public void ResetDiaTimeRecord()
    {
        DiaAdTimeRecord=DateTime.Now;
    }
}
