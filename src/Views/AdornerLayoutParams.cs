/*
 * Holds an adorner's minimum, preferred and maximum size. Each value is rounded as it is set,
 * minimum width is kept at 100 or more, and maximum width and height are capped at 999999; the
 * getters return width and height paired as vectors.
 */
using LEGO.WelraLor.Logger;
using UnityEngine;

namespace Views {
  public class AdornerLayoutParams {
    const float AbsoluteMinWidth = 100.0f;
    const float AbsoluteMinHeight = 0.0f;

    const float AbsoluteMaxWidth = 999999.0f;
    const float AbsoluteMaxHeight = 999999.0f;

    private float minHeight;
    private float preferredHeight;

    private float minWidth = AbsoluteMinWidth;
    /// <summary>
    /// Width starts at the 100 floor even if its setter is never called.
    /// </summary>
    private float preferredWidth = AbsoluteMinWidth;
    
    private float maxWidth = AbsoluteMaxWidth;
    private float maxHeight = AbsoluteMaxHeight;

    public float MinWidth {
      get { return minWidth; }
      // Floors the value, then raises it to the 100 floor: 42.7 becomes 42 and then 100, while
      // 250.9 becomes 250.
      set { minWidth = Mathf.Max(Mathf.Floor(value), AbsoluteMinWidth); }
    }

    public float MinHeight {
      get { return minHeight; }
      set { minHeight = Mathf.Max(Mathf.Floor(value), AbsoluteMinHeight); }
    }

    public Vector2 MinSize {
      get { return new Vector2(MinWidth, MinHeight); }
    }

    public float PreferredWidth {
      get { return preferredWidth; }
      set { preferredWidth = Mathf.Floor(value); }
    }

    public float PreferredHeight {
      get { return preferredHeight; }
      set { preferredHeight = Mathf.Floor(value); }
    }

    public Vector2 PreferredSize {
      get { return new Vector2(PreferredWidth, PreferredHeight); }
    }

    public float MaxWidth {
      get { return maxWidth; }
      // Rounds up so that a fractional limit never shrinks: 120.2 becomes 121, and anything above
      // 999999 is capped there.
      set { maxWidth = Mathf.Min(Mathf.Ceil(value), AbsoluteMaxWidth); }
    }

    public float MaxHeight {
      get { return maxHeight; }
      set { maxHeight = Mathf.Min(Mathf.Ceil(value), AbsoluteMaxHeight); }
    }

    public Vector2 MaxSize {
      get { return new Vector2(MaxWidth, MaxHeight); }
    }
  }
}
