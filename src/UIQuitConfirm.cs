/*
 * OKBtn ends the application through Application.Quit. CancelBtn closes the current state's
 * pop-up, and the game keeps running.
 */
using UnityEngine;

/// <summary>
/// Asks before leaving the game.
/// </summary>
public class UIQuitConfirm : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("OKBtn", () => Application.Quit());
        AddChildComponentMouseClick("CancelBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }
}
