/*
 * Queued text notices take turns on one label that the manager creates under itself and keeps
 * hidden while idle. Each Update first waits until the shown notice's end time on Timer's system
 * clock, then hides it and shows the next notice in arrival order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Short notices over the game, shown one after another, each for its own duration.
/// </summary>
public class InGameNoticeManager : MBSingleton<InGameNoticeManager>
{
    private readonly Queue<KeyValuePair<string, float>> m_notices = new Queue<KeyValuePair<string, float>>();
    private UILabel m_label;
    private float m_hideTime;

    void Awake()
    {
        m_label = new GameObject("NoticeLabel").AddComponent<UILabel>();
        m_label.transform.parent = transform;
        m_label.gameObject.SetActive(false);
    }

    public void AddNotice(string text, float duration)
    {
        m_notices.Enqueue(new KeyValuePair<string, float>(text, duration));
    }

    void Update()
    {
        if (m_label.gameObject.activeSelf)
        {
            // A duration of zero or less still shows the text until the next frame's Update.
            if (Timer.GetSysTimeSinceStartUp() < m_hideTime)
                return;
            m_label.gameObject.SetActive(false);
        }
        if (m_notices.Count == 0)
            return;
        var notice = m_notices.Dequeue();
        m_label.text = notice.Key;
        m_label.gameObject.SetActive(true);
        m_hideTime = Timer.GetSysTimeSinceStartUp() + notice.Value;
    }
}
