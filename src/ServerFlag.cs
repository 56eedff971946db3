using System.Collections.Generic;
using Newtonsoft.Json;
using StandIn;
using UnityEngine;

/// <summary>
/// Switches set on the cloud server (menu boards, chat, the newest version). Read on first use and
/// on every cloud sign-in; "ForceUpdate", "NewVersionUrl" and "NewVersionContents" are copied to DB,
/// where UINewVersion reads them.
/// </summary>
public class ServerFlag
{
    private static ServerFlag m_instance;
    private Dictionary<string, string> m_flags = new Dictionary<string, string>();

    public static ServerFlag Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new ServerFlag();
                m_instance.Refresh();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Keeps the flags read last while the network is unreachable.
    /// </summary>
    public void Refresh()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        m_flags = JsonConvert.DeserializeObject<Dictionary<string, string>>(CloudServer.GetFlags());
        DB.SetInt("ForceUpdate", GetIntFlag("ForceUpdate"));
        foreach (string key in new string[] { "NewVersionUrl", "NewVersionContents" })
        {
            if (ContainsKey(key))
            {
                DB.SetString(key, m_flags[key]);
            }
        }
    }

    public bool ContainsKey(string key)
    {
        return m_flags.ContainsKey(key);
    }

    /// <summary>
    /// A missing or non-number flag reads 0.
    /// </summary>
    public int GetIntFlag(string key)
    {
        string value;
        int flag;
        return m_flags.TryGetValue(key, out value) && int.TryParse(value, out flag) ? flag : 0;
    }
}
