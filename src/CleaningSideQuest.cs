using UnityEngine;

/// <summary>
/// Side quest won by cleaning messy stations: _itemCount working stations start messy, and a click
/// on a messy station cleans it. Every cleaning counts one.
/// </summary>
public class CleaningSideQuest : SideQuest
{
    public override void Prepare()
    {
        base.Prepare();
        int count = 0;
        foreach (Station st in StationManager.GetInstance()._stationList)
        {
            if (count < _itemCount && !st.IsStretcher() && !st.IsCasket())
            {
                st._messy = true;
                count++;
            }
        }
    }

    public override bool MouseDown(float x, float y)
    {
        Station st = StationManager.GetInstance().GetHitStation(x, y);
        if (st == null || !st._messy)
        {
            return false;
        }
        st._messy = false;
        SideQuestManager.GetInstance().StationCleaned(st);
        return true;
    }

    public void CheckStationCleaned(Station st)
    {
        Debug.Log("Side quest: cleaned station " + st._ID);
        AddProgress();
    }
}
