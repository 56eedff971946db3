using UnityEngine;

/// <summary>
/// One flying sprite or particle of FlyEffectManager, with its move state and end callback.
/// </summary>
public class FlyEffectData
{
    public FlyEffectCase effectCase;
    public FlyMoveCase moveCase;
    public UISprite sprite;
    public ParticleSystem particle;
    public string partileName;
    public Transform trans;
    public TweenPosition posTweener;
    public TweenScale scaleTweener;
    public TweenAlpha alphaTweener;
    public FlyAttractor attractor;
    public Vector2 curSpeed;
    public Vector3 start;
    public Vector3 end;
    public float startTime;
    public float duration;
    public float lifeTime;
    public float m_waitForEnd;
    public System.Action action;
}
