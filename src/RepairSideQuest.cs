using UnityEngine;

/// <summary>
/// Side quest won by repairing stations: _itemCount working stations start broken, and a click on a
/// broken station repairs it. Every repair counts one.
/// </summary>
public class RepairSideQuest : SideQuest
{
    public override void Prepare()
    {
        base.Prepare();
        int count = 0;
        foreach (Station st in StationManager.GetInstance()._stationList)
        {
            if (count < _itemCount && !st.IsStretcher() && !st.IsCasket())
            {
                st._destroyed = true;
                count++;
            }
        }
    }

    public override bool MouseDown(float x, float y)
    {
        Station st = StationManager.GetInstance().GetHitStation(x, y);
        if (st == null || !st._destroyed)
        {
            return false;
        }
        st._destroyed = false;
        SideQuestManager.GetInstance().StationRepaired(st);
        return true;
    }

    public void CheckRepairedStation(Station st)
    {
        Debug.Log("Side quest: repaired station " + st._ID);
        AddProgress();
    }
}
