/*
 * Names eight brick display command kinds, from Clear and SetColor to Text.
 */
namespace Model
{
    public enum BrickDisplayCommandType {
        Clear,
        SetColor,
        Point,
        Line,
        Rectangle,
        Circle,
        Image,
        Text
    }
}
