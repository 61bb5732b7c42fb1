/*
 * Declares a parameterless IJsonWrapper factory, an untyped internal converter and a generic
 * public converter.
 */
using System.Reflection.Emit;

namespace LitJson
{
    public delegate IJsonWrapper WrapperFactory ();
    internal delegate object ImporterFunc (object input);
    public delegate TValue ImporterFunc<TJson, TValue> (TJson input);

}
