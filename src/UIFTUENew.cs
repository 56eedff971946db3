using System;
using System.Collections.Generic;

/// <summary>
/// Tutorial dialog: shows the loaded steps one per tap of "NextBtn", then hides and runs the
/// finish action.
/// </summary>
public class UIFTUENew : UIWindow
{
    List<FtueItem> m_items;
    int m_step;
    Action m_finished;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("NextBtn", () =>
        {
            m_step++;
            if (m_step < m_items.Count)
            {
                ShowStep();
                return;
            }
            HideWindow();
            if (m_finished != null)
                m_finished();
        });
    }

    public void LoadFtueData(List<FtueItem> items)
    {
        m_items = items;
    }

    public void ShowFTUE(Action finished = null)
    {
        m_finished = finished;
        m_step = 0;
        ShowWindow();
        ShowStep();
    }

    void ShowStep()
    {
        GetChildComponent<UILabel>("DialogLabel").text = Localization.Get(m_items[m_step].text);
    }
}
