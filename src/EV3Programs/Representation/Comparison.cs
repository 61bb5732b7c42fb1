namespace EV3Programs.Representation {
    /// <summary>
    /// A relation between a measured value and a threshold; the share file numbers them in this order.
    /// </summary>
    public enum Comparison {
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
    }
}
