/*
 * Declares TextMesh Pro option enums for tag units, texture mapping, masking, text overflow,
 * render flags, character types and distance transform events.
 */
namespace TMPro {
    public enum TagUnits {
        Pixels = 0,
        FontUnits = 1,
        Percentage = 2
    }


    public enum TextureMappingOptions {
        Character = 0,
        Line = 1,
        Paragraph = 2,
        MatchAspect = 3
    }


    /// <summary>
    /// No explicit values are given, so Percentage is 0 and Pixel is 1.
    /// </summary>
    public enum MaskingOffsetMode {
        Percentage,
        Pixel
    }


    public enum MaskingTypes {
        MaskOff         = 0,
        MaskHard        = 1,
        MaskSoft        = 2
    }


    public enum TextOverflowModes {
        Overflow = 0,
        Ellipsis = 1,
        Masking = 2,
        Truncate = 3,
        ScrollRect = 4,
        Page = 5
    }


    /// <summary>
    /// Written as hex values; Render is zero, so it is the default.
    /// </summary>
    public enum TextRenderFlags {
        Render          = 0x00,
        DontRender      = 0x01,
        GetPreferredSizes = 0x02
    }

    public enum TMP_CharacterType {
        Character = 0,
        Sprite = 1
    }

    public enum Compute_DistanceTransform_EventTypes {
        Processing = 0,
        Completed = 1

    }
}
