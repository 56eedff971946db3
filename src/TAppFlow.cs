/// <summary>
/// Where the player is: GlobalVars.CurAppFlow.
/// </summary>
public enum TAppFlow
{
	LoginScreen,
	Map,
	GameMode_Normal,
	GameMode_Challenge,
	GameMode_Riddle,
	ChallengeScreen,
	Full
}
