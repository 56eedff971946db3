using System.Linq;

/// <summary>
/// Gift-bag offers: pops UIVIPAd with the first catalogue gift bag of the offer's type.
/// </summary>
public class UIGift : UIWindow
{
    public static string analyticsPosition;

    public static void PopVipGiftBag()
    {
        PopGiftBag(1);
    }

    public static void PopLimitGiftBag()
    {
        PopGiftBag(2);
    }

    /// <summary>
    /// Gift-bag types: 1 the VIP bag, 2 the limited offer. Nothing pops when the catalogue has
    /// no bag of the type; a purchase closes the offer. Asked from a pop-up (the daily sign-in),
    /// it waits until that pop-up hides, so it does not take the close meant for it.
    /// </summary>
    static void PopGiftBag(int type)
    {
        var bag = CapsConfig.GiftBags.FirstOrDefault(b => b.type == type);
        if (bag == null)
            return;
        var offer = UIWindowManager.Singleton.GetUIWindow<UIVIPAd>();
        offer.m_giftbag = bag;
        offer.m_callback = () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
        var state = BaseApplication.BaseSingleton.mCurGameState;
        if (state.GetPopUpWindow() != null)
            state.GetPopUpWindow().SetHideWindowCallback(() => state.PopUpSubWindow(offer));
        else
            state.PopUpSubWindow(offer);
    }

    public void OnBack()
    {
        BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
    }
}
