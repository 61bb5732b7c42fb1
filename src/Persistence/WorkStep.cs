/*
 * Declares a callback that takes a WorkState and returns nothing.
 */
using Model;

namespace Persistence
{
    public delegate void WorkStep(WorkState state);
}
