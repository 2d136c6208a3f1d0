/*
 * Holds one walk step's trigger position, trigger rotation, end position and speed, and converts
 * them to and from a Hashtable under fixed keys. The setter sizes each array from its stored list
 * and converts every value with Convert, so a missing scalar key reads as 0.
 */
using System;
using System.Collections;
using RalviDex.ReusableObject;
using UnityEngine;

[Serializable]
public class BossX2WalkState : IHashtableSerializer
{
  // x, y, z
  public float[] TriggerPosition;
  public float TriggerRotation;
  public float[] EndPosition;
  public float Speed;

  public BossX2WalkState()
  {
    // Unlike the other state classes, the default trigger position is (2, 0, 0) rather than the
    // origin.
    TriggerPosition = new float[] {2f, 0f, 0f};
    EndPosition = new float[3];
    Speed = 1;
    TriggerRotation = 0;
  }

  public override string ToString()
  {
    // The format indices are used out of order, so the end position and speed print first and the
    // trigger after the arrow. For the defaults the result is "p(0,0,0)-v1 ==> t(2,0,0,0)".
    return string.Format("p({4},{5},{6})-v{7} ==> t({0},{1},{2},{3})",
                         TriggerPosition[0],
                         TriggerPosition[1],
                         TriggerPosition[2],
                         Mathf.Round(TriggerRotation), 
                         EndPosition[0],
                         EndPosition[1],
                         EndPosition[2],
                         Speed);
  }


	public Hashtable Serialization {
    get
    {
      Hashtable table = new Hashtable ();
			table ["TriggerPosition"] = new ArrayList (TriggerPosition);
      table ["TriggerRotation"] = TriggerRotation;
      table ["EndPosition"] = new ArrayList (EndPosition);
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

      // EndPosition takes the stored list's length, and a missing key makes Count throw.
      ArrayList ep = (ArrayList)table ["EndPosition"];
      EndPosition = new float[ep.Count];
      for (int i = 0; i < ep.Count; ++i) {
        EndPosition [i] = Convert.ToSingle (ep [i]);
      }

      TriggerRotation = Convert.ToSingle (table ["TriggerRotation"]);
      Speed = Convert.ToSingle (table ["Speed"]);
    }
  }
}
