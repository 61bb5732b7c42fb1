/*
 * Names the brick display colors; Default is listed first, so it is the unset value.
 */
namespace Model
{
    public enum BrickDisplayColor {
        Default,
        BLACK,
        WHITE,
        DEBUG
    }
}
