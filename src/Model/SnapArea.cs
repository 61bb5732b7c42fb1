/*
 * Names seven snap areas plus None, which is the default because it is listed first.
 */
namespace Model {
    public enum SnapArea {
        None,
        Left,
        Left2,
        OuterLeft,
        Middle,
        InsideLeft,
        InsideRight,
        Right
    }
}
