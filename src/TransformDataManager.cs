using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data attached to scene objects, e.g. the friend behind a head on the map.
/// </summary>
public class TransformDataManager
{
    private static TransformDataManager s_instance;
    private readonly Dictionary<Transform, object> m_datas = new Dictionary<Transform, object>();

    public static TransformDataManager Instance
    {
        get
        {
            if (s_instance == null)
                s_instance = new TransformDataManager();
            return s_instance;
        }
    }

    public void SetTransData(Transform trans, object data)
    {
        m_datas[trans] = data;
    }

    public T GetTransData<T>(Transform trans) where T : class
    {
        object data;
        m_datas.TryGetValue(trans, out data);
        return data as T;
    }
}
