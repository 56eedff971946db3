using System.Linq;

/// <summary>
/// Gift-bag board opened from the HUD: the offer of gift bag 3, whose purchase hides the board.
/// </summary>
public class UIGiftBag : UIVIPAd
{
    public override void OnShow()
    {
        m_giftbag = CapsConfig.GiftBags.First(b => b.Id == 3);
        m_callback = () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
        base.OnShow();
    }
}
