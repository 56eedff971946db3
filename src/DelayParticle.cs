using UnityEngine;

/// <summary>
/// A pooled particle of FlyEffectManager; startTime is when a delayed one starts, 0 once playing.
/// </summary>
public class DelayParticle
{
    public string name;
    public ParticleSystem par;
    public float startTime;
    public string audio;
}
