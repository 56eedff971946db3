// Stand-in for NGUI's AnimationOrTween.Direction (headless): which way a tween plays.
namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Forward = 1
    }
}
