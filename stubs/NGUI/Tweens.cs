// Stand-in for NGUI's tweens: a factor runs from 0 to 1 (or back) over engine time, is shaped by
// the curve and moves the value from `from` to `to`; at the end the tween disables itself and runs
// onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float delay = 0f;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    int mDirection = 1;
    bool mStarted;
    float mStartTime;

    void Start()
    {
        Update();
    }

    void Update()
    {
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = Time.time + delay;
        }
        if (Time.time < mStartTime)
        {
            return;
        }
        mFactor = Mathf.Clamp01(mFactor + mDirection * (duration > 0f ? Time.deltaTime / duration : 1f));
        Sample();
        if (mDirection > 0 ? mFactor >= 1f : mFactor <= 0f)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    void Sample()
    {
        OnUpdate(animationCurve.Evaluate(mFactor));
    }

    /// <summary>
    /// Applies the curved factor to the tweened value.
    /// </summary>
    protected abstract void OnUpdate(float factor);

    public void Play(bool forward)
    {
        mDirection = forward ? 1 : -1;
        enabled = true;
        Update();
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
        mStarted = false;
        mFactor = mDirection < 0 ? 1f : 0f;
        Sample();
    }

    public void Toggle()
    {
        mDirection = mFactor > 0f ? -1 : 1;
        enabled = true;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    /// <summary>
    /// The alpha of the widget or panel on this object.
    /// </summary>
    public float value
    {
        get { return GetComponent<UIRect>().alpha; }
        set { GetComponent<UIRect>().alpha = value; }
    }

    protected override void OnUpdate(float factor)
    {
        value = from + (to - from) * factor;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor)
    {
        value = Vector3.LerpUnclamped(from, to, factor);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor)
    {
        value = Vector3.LerpUnclamped(from, to, factor);
    }
}

public class TweenFill : UITweener
{
    public float from = 1f;
    public float to = 1f;

    /// <summary>
    /// The fill amount of the sprite on this object.
    /// </summary>
    public float value
    {
        get { return GetComponent<UISprite>().fillAmount; }
        set { GetComponent<UISprite>().fillAmount = value; }
    }

    protected override void OnUpdate(float factor)
    {
        value = from + (to - from) * factor;
    }
}
