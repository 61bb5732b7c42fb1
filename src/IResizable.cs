/*
 * Exposes a minimum size, two bounds rectangles and per-corner handle offsets, plus methods to set
 * the visual size, commit it and toggle the handles.
 */
using UnityEngine;

/*
 * A control that supports being resized.
 */
public interface IResizable
{
    float MinWidth { get; }
    float MinHeight { get; }

    Rect VisualBounds { get; }

    Rect Bounds { get; }

    Vector3 ResizeButtonOffset(Vector2 corner);

    void SetVisualSizeFromResizeHandle(Rect newBounds);

    void CommitVisualResize();

    void EnableResizeButtons(bool enable);
}
