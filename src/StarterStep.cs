/// <summary>
/// Steps of a new player's first session, each reported once (GlobalVars.InvokeStarterStep).
/// </summary>
public enum StarterStep
{
	ClickPlayBtn
}
