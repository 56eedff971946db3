public static class BaseManager
{
	/// <summary>
	/// The managers that keep the player's data in memory read it again, after the account was
	/// reset (coins included; hearts and pets come back with the player's local data).
	/// </summary>
	public static void ReloadAll()
	{
		ArchivementManager.Instance.RefreshArchivement();
		GameUserItemManager.Instance.ClearTemporaryPetItem();
		PaymentManager.GetInstance().ReloadCoins();
	}
}
