// Stand-in for the Vectrosity plug-in's LineType and Joins enums: only the members the app uses.

namespace Vectrosity
{
    public enum LineType
    {
        Continuous
    }

    public enum Joins
    {
        Weld
    }
}
