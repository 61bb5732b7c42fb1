/*
 * Gives a drill-down element a settable reference to its parent ListAdorner.
 */
using Model;

namespace Views {

    public interface IDrillDown {
        ListAdorner ParentListAdorner { get; set; }
    }
}
