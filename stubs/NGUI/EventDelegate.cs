// Stand-in for NGUI's EventDelegate (headless): a callback kept in lists such as onFinished.
using System.Collections.Generic;

/// <summary>
/// Execute runs over a copy, so callbacks may edit the list; Set replaces its contents.
/// </summary>
public class EventDelegate
{
    public delegate void Callback();

    readonly Callback m_callback;

    EventDelegate(Callback callback)
    {
        m_callback = callback;
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
        {
            if (d.m_callback != null)
            {
                d.m_callback();
            }
        }
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        list.Clear();
        var d = new EventDelegate(callback);
        list.Add(d);
        return d;
    }
}
