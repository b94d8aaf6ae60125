/*
 * An empty data holder with only a parameterless constructor.
 */
using UnityEngine;

public class GameEffectData
{
   public GameEffectData()
   {
      
   }
}
