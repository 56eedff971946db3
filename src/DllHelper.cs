using UnityEngine;

/// <summary>
/// Facts about the native build. IsIosHAMap: the iOS build, whose QQ/WeChat sign-in reads the
/// nickname and picture over HTTP instead of taking them from the SDK.
/// </summary>
public static class DllHelper
{
    public static bool IsIosHAMap
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer; }
    }
}
