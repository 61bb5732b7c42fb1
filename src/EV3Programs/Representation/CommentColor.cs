namespace EV3Programs.Representation {
    /// <summary>
    /// Colour of a comment on the canvas.
    /// </summary>
    public enum CommentColor {
        Green,
        Yellow,
        Purple,
    }
}
