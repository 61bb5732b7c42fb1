/*
 * A control that supports adorning the port tooltip with a configurable parameter value.
 */
public interface IAdornable
{
    /// <summary>
    /// Untyped, so callers must cast to whatever type the implementing control stores.
    /// </summary>
    object RawValue { get; set; }
    object DefaultRawValue { get; }
    float MinValue { get; }
    float MaxValue { get; }
}
