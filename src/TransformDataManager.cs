using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data attached to scene objects, e.g. the friend behind a head on the map.
/// </summary>
public class TransformDataManager
{
    public static readonly TransformDataManager Instance = new TransformDataManager();
    private readonly Dictionary<Transform, object> m_datas = new Dictionary<Transform, object>();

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
