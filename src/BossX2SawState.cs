/*
 * Holds the settings of one saw attack as plain fields and converts them to and from a Hashtable
 * so they can be stored and rebuilt. The getter copies both position arrays into ArrayLists and
 * the Rotation enum into an int. The setter reads the same keys back, sizing each array from its
 * stored list. ToString packs every field into one short label.
 */
using System;
using System.Collections;
using RalviDex.ReusableObject;
using UnityEngine;

[Serializable]
public class BossX2SawState : IHashtableSerializer
{
  // x, y, z
  public float[] TriggerPosition;
  public float TriggerRotation;
  public float[] TargetPosition;
  public float Speed;
  public float B;
  public BossX2Saw.Rotation Rotation;

  /// <summary>
  /// The defaults give a usable state before any table is applied: both positions are three-float
  /// zero vectors, Speed is 1.4, B is 7 and Rotation is CW.
  /// </summary>
  public BossX2SawState()
  {
    TriggerPosition = new float[3];
    TargetPosition = new float[3];
    TriggerRotation = 0;
    Speed = 1.4F;
    B = 7F;
    Rotation = BossX2Saw.Rotation.CW;
  }

  public override string ToString()
  {
    // Only the rotation is rounded, so a TriggerRotation of 89.6 prints as 90 while positions and
    // Speed print as they are. Indices 0 to 2 of both arrays are read, so a shorter array throws
    // here.
    return string.Format("trg({0},{1},{2},{3})-tgt({4},{5},{6})-v{7}-b{8}-r{9}",
                         TriggerPosition[0],
                         TriggerPosition[1],
                         TriggerPosition[2],
                         Mathf.Round(TriggerRotation), 
                         TargetPosition[0],
                         TargetPosition[1],
                         TargetPosition[2],
                         Speed,
                         B,
                         Rotation);
  }


	public Hashtable Serialization {
    get
    {
      Hashtable table = new Hashtable ();
			table ["TriggerPosition"] = new ArrayList (TriggerPosition);
      table ["TriggerRotation"] = TriggerRotation;
      table ["TargetPosition"] = new ArrayList (TargetPosition);
			table ["Speed"] = Speed;
      table ["B"] = B;
      // Rotation is stored as its int value, so the table holds only numbers and lists.
      table ["Rotation"] = (int)Rotation;
			return table;
		}
    set
    {
      Hashtable table = value;

      ArrayList tp = (ArrayList)table ["TriggerPosition"];
      // The array takes the stored list's length rather than a fixed three. Convert.ToSingle
      // accepts whatever numeric type the table holds, such as a double from a parser.
      TriggerPosition = new float[tp.Count];
      for (int i = 0; i < tp.Count; ++i) {
        TriggerPosition [i] = Convert.ToSingle (tp [i]);
      }

      ArrayList cp = (ArrayList)table ["TargetPosition"];
      TargetPosition = new float[cp.Count];
      for (int i = 0; i < cp.Count; ++i) {
        TargetPosition [i] = Convert.ToSingle (cp [i]);
      }

      TriggerRotation = Convert.ToSingle (table ["TriggerRotation"]);
      Speed = Convert.ToSingle (table ["Speed"]);
      B = Convert.ToSingle (table ["B"]);
      // A missing scalar key reads as 0, because Convert maps null to zero. A missing list key
      // leaves the cast null, and Count then throws.
      Rotation = (BossX2Saw.Rotation)Convert.ToInt32 (table ["Rotation"]);
    }
  }
}
