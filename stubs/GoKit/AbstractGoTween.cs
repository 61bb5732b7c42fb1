// Stand-in for the GoKit tween plug-in's AbstractGoTween: the time line shared by single tweens and
// flows (delay, duration, state, completion callbacks), advanced by Go each frame or by a flow.
using System;
using System.Collections.Generic;

public abstract class AbstractGoTween
{
    private readonly List<Action<AbstractGoTween>> m_OnComplete = new List<Action<AbstractGoTween>>();
    private readonly List<Action<AbstractGoTween>> m_OnUpdate = new List<Action<AbstractGoTween>>();

    /// <summary>Seconds before the tween starts moving.</summary>
    internal float m_Delay;

    /// <summary>Seconds from the end of the delay to the end of the tween.</summary>
    internal float m_Duration;

    /// <summary>Time run so far, delay included.</summary>
    internal float m_Elapsed;

    /// <summary>Set when a flow drives this tween instead of Go.</summary>
    internal bool m_InFlow;

    public GoTweenState state { get; protected set; }

    /// <summary>
    /// When true (the default) a finished tween leaves Go's list.
    /// </summary>
    public bool autoRemoveOnComplete { get; set; } = true;

    /// <summary>Duration without the delay.</summary>
    public float totalDuration
    {
        get { return m_Duration; }
    }

    /// <summary>Time run since the delay ended, at most totalDuration.</summary>
    public float totalElapsedTime
    {
        get { return Math.Min(Math.Max(m_Elapsed - m_Delay, 0f), m_Duration); }
    }

    /// <summary>
    /// Starts a paused tween; a flow is handed to Go here.
    /// </summary>
    public void play()
    {
        if (state != GoTweenState.Paused)
        {
            return;
        }
        state = GoTweenState.Running;
        if (!m_InFlow)
        {
            Go.addTween(this);
        }
    }

    /// <summary>
    /// Jumps to the end: the end values are set and the completion callbacks run.
    /// </summary>
    public void complete()
    {
        if (state == GoTweenState.Complete || state == GoTweenState.Destroyed)
        {
            return;
        }
        setTime(m_Delay + m_Duration);
    }

    /// <summary>
    /// Stops the tween for good; no callback runs.
    /// </summary>
    public void destroy()
    {
        state = GoTweenState.Destroyed;
        Go.removeTween(this);
    }

    /// <summary>
    /// Replaces the completion callbacks with this one.
    /// </summary>
    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
    {
        m_OnComplete.Clear();
        m_OnComplete.Add(onComplete);
    }

    /// <summary>
    /// Replaces the update callbacks (run each time the tween sets its values) with this one.
    /// </summary>
    public void setOnUpdateHandler(Action<AbstractGoTween> onUpdate)
    {
        m_OnUpdate.Clear();
        m_OnUpdate.Add(onUpdate);
    }

    internal void addHandlers(List<Action<AbstractGoTween>> onComplete, List<Action<AbstractGoTween>> onUpdate)
    {
        m_OnComplete.AddRange(onComplete);
        m_OnUpdate.AddRange(onUpdate);
    }

    /// <summary>
    /// Moves a running tween on by deltaTime seconds.
    /// </summary>
    internal void advance(float deltaTime)
    {
        if (state != GoTweenState.Running)
        {
            return;
        }
        setTime(m_Elapsed + deltaTime);
    }

    /// <summary>
    /// Sets the values for the given time (delay included); at or past the end the tween completes.
    /// </summary>
    internal void setTime(float time)
    {
        if (state == GoTweenState.Complete || state == GoTweenState.Destroyed)
        {
            return;
        }
        m_Elapsed = time;
        applyTime(time);
        if (time >= m_Delay)
        {
            foreach (Action<AbstractGoTween> handler in m_OnUpdate.ToArray())
            {
                handler(this);
            }
        }
        if (state == GoTweenState.Destroyed || time < m_Delay + m_Duration)
        {
            return;
        }
        state = GoTweenState.Complete;
        if (autoRemoveOnComplete)
        {
            Go.removeTween(this);
        }
        foreach (Action<AbstractGoTween> handler in m_OnComplete.ToArray())
        {
            handler(this);
        }
    }

    /// <summary>
    /// Sets the tweened values for the given time (delay included).
    /// </summary>
    internal abstract void applyTime(float time);
}
