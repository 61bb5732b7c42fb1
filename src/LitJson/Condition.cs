/*
 * Declares five internal named conditions for use within the LitJson namespace.
 */
namespace LitJson {

    internal enum Condition {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
