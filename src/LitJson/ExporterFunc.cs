/*
 * Declares an untyped internal callback and a generic public callback, each writing a value
 * through a JsonWriter.
 */
namespace LitJson {
    internal delegate void ExporterFunc (object obj, JsonWriter writer);
    public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
}
