using System.Collections.Generic;

/// <summary>
/// Tutorials from Resources/Ftue.txt, per stage of the map or of a level. A stage's tutorial is
/// given once: loading it marks the stage done in DB "FtueFinished" + type.
/// </summary>
public class FtueManager
{
    /// <summary>
    /// The loaded tutorial of one stage.
    /// </summary>
    public class StageFtue
    {
        List<FtueItem> m_items;

        public StageFtue(List<FtueItem> items)
        {
            m_items = items;
        }

        public List<FtueItem> GetArrivedFtue()
        {
            return m_items.FindAll(f => f.window == "-");
        }

        public List<FtueItem> GetWindowFtue(string window, int when = 0)
        {
            return m_items.FindAll(f => f.window == window && f.when == when);
        }

        public bool HasPopWindowFtue(string window)
        {
            return GetWindowFtue(window).Count > 0;
        }
    }

    static FtueManager m_instance;

    public StageFtue CurrentFtue;

    List<FtueItem> m_items = new List<FtueItem>();

    public static FtueManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new FtueManager();
            }
            return m_instance;
        }
    }

    FtueManager()
    {
        foreach (var row in CapsConfig.LoadTable("Ftue"))
        {
            m_items.Add(new FtueItem { type = row[0] == "Map" ? FtueType.Map : FtueType.Game, stage = int.Parse(row[1]), window = row[2], when = int.Parse(row[3]), camMoveBackOpenStage = row[4] == "1", text = row[5] });
        }
    }

    /// <summary>
    /// The tutorial data is read at once when the manager is made.
    /// </summary>
    public static bool IsLoadingFinished()
    {
        return Instance != null;
    }

    public void InitFtue()
    {
        CurrentFtue = null;
    }

    public bool HasFtue()
    {
        return CurrentFtue != null;
    }

    /// <summary>
    /// Loads the tutorial of the map's available stage or of the level being played, if
    /// tutorials are on and that stage's has not been given yet.
    /// </summary>
    public void LoadStageFtue(FtueType type)
    {
        CurrentFtue = null;
        int stage = type == FtueType.Map ? LocalUser.Current.StageAvailableCount : GlobalVars.CurStageNum;
        List<FtueItem> items = m_items.FindAll(f => f.type == type && f.stage == stage);
        if (!GlobalVars.UseFTUE || items.Count == 0 || stage <= DB.GetInt("FtueFinished" + type, 0))
        {
            return;
        }
        CurrentFtue = new StageFtue(items);
        SetFtueFinishedStage(type, stage);
    }

    public void SetFtueFinishedStage(FtueType type, int stage)
    {
        DB.SetInt("FtueFinished" + type, stage);
    }

    /// <summary>
    /// Drawing order only: the tutorial dialog goes over the pop-up (true) or back. The views
    /// here are not drawn, so there is nothing to move.
    /// </summary>
    public void ChangeUIParent(bool overPopUp)
    {
    }
}
