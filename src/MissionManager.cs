using System.Collections.Generic;

/// <summary>
/// Missions run one after another in the order of the "Mission id case target" rows of
/// CapsConfig.txt; DB "CurMission" is the index of the running one, "MissionProgress" its count.
/// </summary>
public class MissionManager
{
    public enum MissionCase
    {
        UnlockPet
    }

    public static MissionManager Instance = new MissionManager();

    List<string[]> m_missions = CapsConfig.LoadTable("CapsConfig").FindAll(r => r[0] == "Mission");

    public int GetCurMissionID()
    {
        int cur = DB.GetInt("CurMission", 0);
        return cur < m_missions.Count ? int.Parse(m_missions[cur][1]) : 0;
    }

    public void InvokeMission(MissionCase missionCase)
    {
        int cur = DB.GetInt("CurMission", 0);
        if (cur >= m_missions.Count || m_missions[cur][2] != missionCase.ToString())
        {
            return;
        }
        int progress = DB.GetInt("MissionProgress", 0) + 1;
        if (progress >= int.Parse(m_missions[cur][3]))
        {
            DB.SetInt("CurMission", cur + 1);
            progress = 0;
        }
        DB.SetInt("MissionProgress", progress);
    }
}
