// Stand-in for the GoKit tween plug-in's GoEaseType and GoTweenState: only the members the app uses
// (plus Linear, the config's default ease).

/// <summary>
/// Ease curves a tween can follow; the formulas are in GoTween.
/// </summary>
public enum GoEaseType
{
    Linear,
    QuadOut,
    CubicIn,
    CubicOut,
    QuintOut
}

/// <summary>
/// Life cycle of a tween: a flow starts Paused until play(); Go.to/Go.from tweens start Running.
/// </summary>
public enum GoTweenState
{
    Running,
    Paused,
    Complete,
    Destroyed
}
