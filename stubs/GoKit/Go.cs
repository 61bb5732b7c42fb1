// Stand-in for the GoKit tween plug-in's Go: creates tweens and runs them each frame from the
// Update of a hidden GameObject, advancing them by Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
    private static Go s_Instance;

    private readonly List<AbstractGoTween> m_Tweens = new List<AbstractGoTween>();

    /// <summary>
    /// Tweens the target's properties from their current values to the config's values.
    /// </summary>
    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config, false);
        addTween(tween);
        return tween;
    }

    /// <summary>
    /// Tweens the target's properties from the config's values back to their current values.
    /// </summary>
    public static GoTween from(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config, true);
        addTween(tween);
        return tween;
    }

    internal static void addTween(AbstractGoTween tween)
    {
        if (s_Instance == null)
        {
            GameObject runner = new GameObject("GoKit");
            runner.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(runner);
            s_Instance = runner.AddComponent<Go>();
        }
        if (!s_Instance.m_Tweens.Contains(tween))
        {
            s_Instance.m_Tweens.Add(tween);
        }
    }

    internal static void removeTween(AbstractGoTween tween)
    {
        if (s_Instance != null)
        {
            s_Instance.m_Tweens.Remove(tween);
        }
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        foreach (AbstractGoTween tween in m_Tweens.ToArray())
        {
            // A callback of an earlier tween may have destroyed or completed this one.
            if (!m_Tweens.Contains(tween))
            {
                continue;
            }
            GoTween single = tween as GoTween;
            if (single != null && single.hasLostTarget)
            {
                tween.destroy();
                continue;
            }
            try
            {
                tween.advance(deltaTime);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
