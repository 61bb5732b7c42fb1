// Stand-in for the GoKit tween plug-in's GoTweenConfig: a fluent list of the properties to tween,
// the ease, the delay and the callbacks. One config may drive several tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
    internal readonly List<GoTweenPropertySpec> properties = new List<GoTweenPropertySpec>();
    internal readonly List<Action<AbstractGoTween>> onCompleteActions = new List<Action<AbstractGoTween>>();
    internal readonly List<Action<AbstractGoTween>> onUpdateActions = new List<Action<AbstractGoTween>>();
    internal GoEaseType easeType = GoEaseType.Linear;
    internal float delay;

    /// <summary>
    /// Tweens Transform.localPosition; a relative value is added to the position at the start.
    /// </summary>
    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
    {
        properties.Add(new GoTweenPropertySpec(GoTweenPropertyKind.LocalPosition, null, endValue, isRelative));
        return this;
    }

    /// <summary>
    /// Tweens Transform.localScale; a relative value is added to the scale at the start.
    /// </summary>
    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        properties.Add(new GoTweenPropertySpec(GoTweenPropertyKind.LocalScale, null, endValue, isRelative));
        return this;
    }

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        properties.Add(new GoTweenPropertySpec(GoTweenPropertyKind.Named, propertyName, endValue, isRelative));
        return this;
    }

    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
    {
        properties.Add(new GoTweenPropertySpec(GoTweenPropertyKind.Named, propertyName, endValue, isRelative));
        return this;
    }

    public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false)
    {
        properties.Add(new GoTweenPropertySpec(GoTweenPropertyKind.Named, propertyName, endValue, isRelative));
        return this;
    }

    public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false)
    {
        properties.Add(new GoTweenPropertySpec(GoTweenPropertyKind.Named, propertyName, endValue, isRelative));
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    /// <summary>
    /// Seconds the tween waits before it starts moving.
    /// </summary>
    public GoTweenConfig setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    /// <summary>
    /// Sets the completion callback; a later call replaces an earlier one.
    /// </summary>
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteActions.Clear();
        onCompleteActions.Add(onComplete);
        return this;
    }

    /// <summary>
    /// Adds a callback run each time the tween sets its values.
    /// </summary>
    public GoTweenConfig onUpdate(Action<AbstractGoTween> onUpdate)
    {
        onUpdateActions.Add(onUpdate);
        return this;
    }
}

internal enum GoTweenPropertyKind
{
    LocalPosition,
    LocalScale,
    Named
}

/// <summary>
/// One property a config asks for: which one, its end (or "from") value and whether it is relative.
/// </summary>
internal sealed class GoTweenPropertySpec
{
    public readonly GoTweenPropertyKind kind;
    public readonly string name;
    public readonly object value;
    public readonly bool isRelative;

    public GoTweenPropertySpec(GoTweenPropertyKind kind, string name, object value, bool isRelative)
    {
        this.kind = kind;
        this.name = name;
        this.value = value;
        this.isRelative = isRelative;
    }
}
