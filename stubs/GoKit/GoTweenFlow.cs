// Stand-in for the GoKit tween plug-in's GoTweenFlow: tweens placed at start times on one time
// line; the flow completes after its last tween.
using System;
using System.Collections.Generic;

public class GoTweenFlow : AbstractGoTween
{
    private readonly List<KeyValuePair<float, AbstractGoTween>> m_Items = new List<KeyValuePair<float, AbstractGoTween>>();

    /// <summary>
    /// A new flow is paused; play() starts it.
    /// </summary>
    public GoTweenFlow()
    {
        state = GoTweenState.Paused;
    }

    /// <summary>
    /// Places the tween at startTime seconds on the flow's time line; the flow drives it from then on.
    /// </summary>
    public GoTweenFlow insert(float startTime, AbstractGoTween tween)
    {
        Go.removeTween(tween);
        tween.m_InFlow = true;
        m_Items.Add(new KeyValuePair<float, AbstractGoTween>(startTime, tween));
        m_Duration = Math.Max(m_Duration, startTime + tween.m_Delay + tween.m_Duration);
        return this;
    }

    internal override void applyTime(float time)
    {
        foreach (KeyValuePair<float, AbstractGoTween> item in m_Items.ToArray())
        {
            if (time >= item.Key)
            {
                item.Value.setTime(time - item.Key);
            }
        }
    }
}
