using System;
using System.Collections.Generic;

/// <summary>
/// The player's bag: item counts in DB "UserItems" (index = PurchasedItem), the end time of
/// time-limited items in "ItemEndTime" + item. Items lent by pets last one challenge only.
/// </summary>
public class GameUserItemManager
{
    public static GameUserItemManager Instance = new GameUserItemManager();

    Dictionary<PurchasedItem, int> m_temporaryPetItems = new Dictionary<PurchasedItem, int>();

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

    public void ClearTemporaryPetItem()
    {
        m_temporaryPetItems.Clear();
    }
}
