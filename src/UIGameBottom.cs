/// <summary>
/// Bottom bar of a level; IsItemShown while an item is picked for use.
/// </summary>
public class UIGameBottom : UIWindow
{
    public bool IsItemShown;

    public void HideUseItemState()
    {
        IsItemShown = false;
        GlobalVars.UsingItem = PurchasedItem.None;
    }
}
