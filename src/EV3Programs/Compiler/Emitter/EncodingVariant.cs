namespace EV3Programs.Compiler.Emitter {
    /// <summary>
    /// Parameter encodings from the shortest to the widest; the value indexes C.encodingSizes.
    /// </summary>
    public enum EncodingVariant {
        SHORT = 0,
        LONG1 = 1,
        LONG2 = 2,
        LONG4 = 3,
    }
}
