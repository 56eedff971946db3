using UnityEngine;

/// <summary>
/// Target point and forces of an attracted fly effect: it leaves at startSpeed under gravity, and
/// after startAttractWaitTime it is pulled toward attractor.
/// </summary>
public class FlyAttractor
{
    public Vector2 attractor;
    public float attractorAcc;
    public float gravity;
    public float startTime;
    public float startAttractWaitTime;
    public Vector2 startSpeed;
}
