/*
 * Holds one shoot attack's trigger position, trigger rotation, target position and speed, and
 * converts them to and from a Hashtable under fixed keys. Arrays are written out as ArrayLists and
 * read back sized to the stored list. ToString gives a short label with the rotation rounded.
 */
using System;
using System.Collections;
using RalviDex.ReusableObject;
using UnityEngine;

[Serializable]
public class BossX2ShootState : IHashtableSerializer
{
  // x, y, z
  public float[] TriggerPosition;
  public float TriggerRotation;
  public float[] TargetPosition;
  public float Speed;

  /// <summary>
  /// The defaults are zero positions, zero rotation and Speed 1.
  /// </summary>
  public BossX2ShootState()
  {
    TriggerPosition = new float[3];
    TargetPosition = new float[3];
    TriggerRotation = 0;
    Speed = 1F;
  }

  public override string ToString()
  {
    // Indices 0 to 2 of both arrays are read, so a state rebuilt from a list of fewer than three
    // values throws here.
    return string.Format("trg({0},{1},{2},{3})-tgt({4},{5},{6})-v{7}",
                         TriggerPosition[0],
                         TriggerPosition[1],
                         TriggerPosition[2],
                         Mathf.Round(TriggerRotation), 
                         TargetPosition[0],
                         TargetPosition[1],
                         TargetPosition[2],
                         Speed);
  }


	public Hashtable Serialization {
    get
    {
      Hashtable table = new Hashtable ();
			table ["TriggerPosition"] = new ArrayList (TriggerPosition);
      table ["TriggerRotation"] = TriggerRotation;
      table ["TargetPosition"] = new ArrayList (TargetPosition);
			table ["Speed"] = Speed;

			return table;
		}
    set
    {
      Hashtable table = value;

      ArrayList tp = (ArrayList)table ["TriggerPosition"];
      TriggerPosition = new float[tp.Count];
      for (int i = 0; i < tp.Count; ++i) {
        TriggerPosition [i] = Convert.ToSingle (tp [i]);
      }

      // Each element goes through Convert.ToSingle, so integers or doubles in the table load as
      // floats; for example, 3 becomes 3.0f.
      ArrayList cp = (ArrayList)table ["TargetPosition"];
      TargetPosition = new float[cp.Count];
      for (int i = 0; i < cp.Count; ++i) {
        TargetPosition [i] = Convert.ToSingle (cp [i]);
      }

      TriggerRotation = Convert.ToSingle (table ["TriggerRotation"]);
      // A missing Speed or TriggerRotation key reads as 0, because Convert maps null to zero.
      Speed = Convert.ToSingle (table ["Speed"]);
    }
  }
}
