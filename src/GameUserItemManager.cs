using System;

/// <summary>
/// The player's bag: item counts in DB "UserItems" (index = PurchasedItem), the end time of
/// time-limited items in "ItemEndTime" + item.
/// </summary>
public class GameUserItemManager
{
    public static GameUserItemManager Instance = new GameUserItemManager();

    public void AddItem(PurchasedItem item, int count, int timeLimit)
    {
        int[] items = DB.GetIntArray("UserItems", 0, Enum.GetValues(typeof(PurchasedItem)).Length);
        items[(int)item] += count;
        DB.SetIntArray("UserItems", items);
        if (timeLimit > 0)
        {
            DB.SetLong("ItemEndTime" + item, GlobalVars.TimeUtcNow.AddHours(timeLimit).Ticks);
        }
    }

    /// <summary>
    /// Pets lend no items in this build, so there is nothing to clear.
    /// </summary>
    public void ClearTemporaryPetItem()
    {
    }
}
