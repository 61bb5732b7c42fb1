// Stand-in for the GoKit tween plug-in's GoTween: tweens properties of one target (Transform
// localPosition/localScale, or any property or field by name through reflection) with a plain ease
// formula.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class GoTween : AbstractGoTween
{
    private readonly object m_Target;
    private readonly bool m_IsFrom;
    private readonly GoEaseType m_EaseType;
    private readonly List<GoTweenPropertySpec> m_Specs;
    private List<RunningProperty> m_Properties;

    internal GoTween(object target, float duration, GoTweenConfig config, bool isFrom)
    {
        m_Target = target;
        m_IsFrom = isFrom;
        m_Duration = Math.Max(duration, 0f);
        m_Delay = Math.Max(config.delay, 0f);
        m_EaseType = config.easeType;
        m_Specs = new List<GoTweenPropertySpec>(config.properties);
        addHandlers(config.onCompleteActions, config.onUpdateActions);
        state = GoTweenState.Running;

        if (m_IsFrom)
        {
            // A "from" tween shows its start values at once, even while its delay runs.
            prepare();
            applyEased(0f);
        }
    }

    /// <summary>
    /// True when the target is gone (null, or a destroyed Unity object).
    /// </summary>
    internal bool hasLostTarget
    {
        get
        {
            if (m_Target == null)
            {
                return true;
            }
            UnityEngine.Object unityObject = m_Target as UnityEngine.Object;
            return !ReferenceEquals(unityObject, null) && unityObject == null;
        }
    }

    internal override void applyTime(float time)
    {
        if (time < m_Delay)
        {
            return;
        }
        if (m_Properties == null)
        {
            prepare();
        }
        float progress = m_Duration > 0f ? Math.Min((time - m_Delay) / m_Duration, 1f) : 1f;
        applyEased(ease(m_EaseType, progress));
    }

    /// <summary>
    /// Reads the start values from the target and works out each property's two ends.
    /// </summary>
    private void prepare()
    {
        m_Properties = new List<RunningProperty>();
        if (hasLostTarget)
        {
            return;
        }
        foreach (GoTweenPropertySpec spec in m_Specs)
        {
            RunningProperty property = RunningProperty.Bind(m_Target, spec);
            if (property == null)
            {
                continue;
            }
            object current = property.Read();
            object given = spec.isRelative ? Add(current, spec.value) : spec.value;
            if (m_IsFrom)
            {
                property.start = given;
                property.end = current;
            }
            else
            {
                property.start = current;
                property.end = given;
            }
            m_Properties.Add(property);
        }
    }

    private void applyEased(float t)
    {
        if (hasLostTarget)
        {
            return;
        }
        foreach (RunningProperty property in m_Properties)
        {
            property.Write(Lerp(property.start, property.end, t));
        }
    }

    private static float ease(GoEaseType easeType, float t)
    {
        float u = 1f - t;
        switch (easeType)
        {
            case GoEaseType.QuadOut:
                return 1f - u * u;
            case GoEaseType.CubicIn:
                return t * t * t;
            case GoEaseType.CubicOut:
                return 1f - u * u * u;
            case GoEaseType.QuintOut:
                return 1f - u * u * u * u * u;
            default:
                return t;
        }
    }

    private static object Add(object a, object b)
    {
        if (a is float)
        {
            return (float)a + (float)b;
        }
        if (a is Vector2)
        {
            return (Vector2)a + (Vector2)b;
        }
        if (a is Vector3)
        {
            return (Vector3)a + (Vector3)b;
        }
        return (Color)a + (Color)b;
    }

    private static object Lerp(object a, object b, float t)
    {
        if (a is float)
        {
            return (float)a + ((float)b - (float)a) * t;
        }
        if (a is Vector2)
        {
            return (Vector2)a + ((Vector2)b - (Vector2)a) * t;
        }
        if (a is Vector3)
        {
            return (Vector3)a + ((Vector3)b - (Vector3)a) * t;
        }
        return (Color)a + ((Color)b - (Color)a) * t;
    }

    /// <summary>
    /// One property of the target being tweened: how to read and write it, and its two ends.
    /// </summary>
    private sealed class RunningProperty
    {
        private readonly object m_Owner;
        private readonly PropertyInfo m_Property;
        private readonly FieldInfo m_Field;
        public object start;
        public object end;

        private RunningProperty(object owner, PropertyInfo property, FieldInfo field)
        {
            m_Owner = owner;
            m_Property = property;
            m_Field = field;
        }

        public object Read()
        {
            return m_Property != null ? m_Property.GetValue(m_Owner, null) : m_Field.GetValue(m_Owner);
        }

        public void Write(object value)
        {
            if (m_Property != null)
            {
                m_Property.SetValue(m_Owner, value, null);
            }
            else
            {
                m_Field.SetValue(m_Owner, value);
            }
        }

        /// <summary>
        /// Finds the property on the target; null (with a warning) when it has none of that type.
        /// </summary>
        public static RunningProperty Bind(object target, GoTweenPropertySpec spec)
        {
            object owner = target;
            string name = spec.name;
            if (spec.kind != GoTweenPropertyKind.Named)
            {
                Component component = target as Component;
                owner = component != null ? component.transform : null;
                name = spec.kind == GoTweenPropertyKind.LocalPosition ? "localPosition" : "localScale";
                if (owner == null)
                {
                    Debug.LogWarning("GoTween: " + name + " needs a Transform target, not " + target);
                    return null;
                }
            }

            Type valueType = spec.value.GetType();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(name, flags);
                if (property != null && property.PropertyType == valueType && property.CanRead && property.CanWrite)
                {
                    return new RunningProperty(owner, property, null);
                }
                FieldInfo field = type.GetField(name, flags);
                if (field != null && field.FieldType == valueType)
                {
                    return new RunningProperty(owner, null, field);
                }
            }
            Debug.LogWarning("GoTween: " + owner.GetType().Name + " has no " + valueType.Name + " property named " + name);
            return null;
        }
    }
}
