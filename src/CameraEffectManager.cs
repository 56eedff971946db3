using UnityEngine;

/// <summary>
/// Blur behind pop-ups. Headless there is no blurred picture, only the state: while Blured the
/// map ignores taps and drags.
/// </summary>
public class CameraEffectManager
{
    public static readonly CameraEffectManager Singleton = new CameraEffectManager();
    public Camera m_map3DCamera;

    public bool Blured { get; private set; }

    /// <summary>
    /// lockInput false blurs the picture only, so Blured stays off.
    /// </summary>
    public void BlurGameArea(bool blur, bool rapid, bool lockInput)
    {
        Blured = blur && lockInput;
    }

    public void EndBlurRapid()
    {
        Blured = false;
    }
}
