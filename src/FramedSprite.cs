using UnityEngine;

/// <summary>
/// Frame animation: flips the UISprite on the same object through FramePrefix0 ..
/// FramePrefix(FrameCount - 1) at FramesPerSecond.
/// </summary>
public class FramedSprite : MonoBehaviour
{
    public string FramePrefix = "Loading";
    public int FrameCount = 8;
    public float FramesPerSecond = 10f;
    private UISprite m_sprite;
    private float m_time;

    void Awake()
    {
        m_sprite = GetComponent<UISprite>();
    }

    void Update()
    {
        m_time += Time.deltaTime;
        if (m_sprite != null)
            m_sprite.spriteName = FramePrefix + (int)(m_time * FramesPerSecond) % FrameCount;
    }
}
