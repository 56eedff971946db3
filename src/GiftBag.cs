/// <summary>
/// A gift bag sold for one payment item. type: 0 sold in the store, 1 the VIP bag, 2 the limited offer.
/// </summary>
public class GiftBag
{
    public int Id;
    public int PayIndex;
    public int type;
    public float PayPrice;
    public GameRewards Rewards;
}
