// Stand-in for NGUI's UITweener (headless): runs over duration (after delay) in Update, then fires onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float delay;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float m_factor;
    float m_waited;
    int m_sign = 1;

    public AnimationOrTween.Direction direction
    {
        get { return m_sign < 0 ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
        set { m_sign = value == AnimationOrTween.Direction.Reverse ? -1 : 1; }
    }

    public void Play(bool forward)
    {
        m_sign = forward ? 1 : -1;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    public void ResetToBeginning()
    {
        m_waited = 0;
        m_factor = m_sign < 0 ? 1f : 0f;
        Sample(m_factor, false);
    }

    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(animationCurve.Evaluate(Mathf.Clamp01(factor)));
    }

    protected abstract void OnUpdate(float factor);

    void Update()
    {
        if (m_waited < delay)
        {
            m_waited += Time.deltaTime;
            return;
        }
        m_factor = duration > 0 ? Mathf.Clamp01(m_factor + m_sign * Time.deltaTime / duration) : (m_sign < 0 ? 0f : 1f);
        bool finished = m_sign < 0 ? m_factor <= 0f : m_factor >= 1f;
        Sample(m_factor, finished);
        // NGUI can loop or ping-pong by its style; this stub always plays once, then disables
        // itself and fires onFinished.
        if (finished)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }
}
