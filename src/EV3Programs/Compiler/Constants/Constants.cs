/*
 * Declares an empty Constants class in the compiler's constants namespace.
 */
namespace EV3Programs.Compiler.Constants
{
    public class Constants
    {
    }
}
