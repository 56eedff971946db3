public static class Initor
{
	/// <summary>
	/// Brings the map to the area of the player's stage, which a login may have changed.
	/// </summary>
	public static void CheckMapInit()
	{
		MapController map = MapController.Instance;
		map.ChangeMapArea(map.GetMapAreaIndex(LocalUser.Current.StageAvailableCount));
	}
}
