/// <summary>
/// Items the player keeps in the bag; the name doubles as the item's sprite name.
/// </summary>
public enum PurchasedItem
{
    None,
    Hammer,
    Shuffle
}
