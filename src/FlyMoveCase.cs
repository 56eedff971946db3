/// <summary>
/// How FlyEffectManager.Update moves an effect.
/// </summary>
public enum FlyMoveCase
{
    Straight,
    Tweener,
    SacleAndPosTweener,
    Attractor,
    AttractorReverse
}
