// Stand-in for NGUI's touch input: the host clicks or types into an object by name.
using System;
using UnityEngine;

public static class UIHost
{
    public static bool Click(string name)
    {
        GameObject go = Pick(name);
        UIButton button = go == null ? null : go.GetComponent<UIButton>();
        Collider collider = go == null ? null : go.GetComponent<Collider>();
        if (go == null || (button != null && !button.isEnabled) || (collider != null && !collider.enabled))
        {
            return false;
        }
        UIButton previous = UIButton.current;
        UIButton.current = button;
        try
        {
            go.SendMessage("OnClick");
        }
        finally
        {
            UIButton.current = previous;
        }
        return true;
    }

    public static bool Type(string name, string text)
    {
        GameObject go = Pick(name);
        UIInput input = go == null ? null : go.GetComponent<UIInput>();
        if (input == null)
        {
            return false;
        }
        input.value = text;
        return true;
    }

    /// <summary>
    /// NGUI raycasts for the touched collider; this stub takes the active object of that name whose
    /// own or ancestor's stamp is latest, later ones winning ties.
    /// </summary>
    internal static GameObject Pick(string name)
    {
        GameObject best = null;
        long bestStamp = -1;
        foreach (GameObject go in EngineHost.AllObjects)
        {
            if (go.name == name && go.activeInHierarchy)
            {
                long stamp = 0;
                for (Transform t = go.transform; t != null; t = t.parent)
                {
                    stamp = Math.Max(stamp, t.gameObject.stamp);
                }
                if (stamp >= bestStamp)
                {
                    best = go;
                    bestStamp = stamp;
                }
            }
        }
        return best;
    }
}
