// Stand-in for the ad SDK behind GlobalVars.Ads: ads are recorded, not shown; a rewarded video plays at once.
using System;
using StandIn;

public class AdService
{
    public bool HasBuyRemoveAds;

    public void SetResumeAdOff()
    {
        Device.Record("Ads.SetResumeAdOff");
    }

    /// <summary>True when the ad was shown; never after remove-ads was bought.</summary>
    public bool ShowFullScreenAD(FullScreenADPos pos, bool force)
    {
        if (HasBuyRemoveAds)
        {
            return false;
        }
        Device.Record("Ads.ShowFullScreenAD", pos, force);
        return true;
    }

    public void PlayVideo(Action onPlayed)
    {
        Device.Record("Ads.PlayVideo");
        onPlayed();
    }
}
