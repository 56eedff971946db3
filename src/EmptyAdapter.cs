/// <summary>
/// Adapter for no social platform: never authorized, no id, nothing to do.
/// </summary>
public class EmptyAdapter : SocialLoginAdapter
{
    public override void Authorize(int loginType = 0)
    {
    }

    public override void CancelAuthorize()
    {
    }

    public override bool IsAuthorizedValid()
    {
        return false;
    }

    public override void RefreshHead()
    {
    }

    public override string GetSocialLoginID()
    {
        return string.Empty;
    }

    public override void SaveAuthorizeState()
    {
    }
}
