/// <summary>
/// Free extra steps offer in a level; it swallows the back key while shown.
/// </summary>
public class UIFreeAddStep : UIWindow
{
}
