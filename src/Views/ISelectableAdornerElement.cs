/*
 * Selectable elements form a parent chain and can look up a leaf that matches a given value.
 */
namespace Views {

    public interface ISelectableAdornerElement {
        ISelectableAdornerElement ParentElement { get; set; }
        bool IsOrContainsOption(object value);
        ISelectableAdornerElement FindMatchingLeaf(object value);
        void SetSelected(bool enabled, bool callAction);
    }
}
