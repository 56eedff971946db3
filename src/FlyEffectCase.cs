/// <summary>
/// Kind of a FlyEffectManager effect: which sample it is cloned from and which clock times it.
/// </summary>
public enum FlyEffectCase
{
    GameElemSprite,
    UISIngleSprite,
    UISingleSpriteOnUI,
    UIBoardSpriteOnUI,
    Particle
}
