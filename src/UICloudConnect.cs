/// <summary>
/// Cloud connection notice; a level hides it on entry.
/// </summary>
public class UICloudConnect : UIWindow
{
}
