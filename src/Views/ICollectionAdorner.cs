/*
 * Exposes a collection adorner's selectable elements as a mutable List.
 */
using System.Collections.Generic;

namespace Views {

    public interface ICollectionAdorner {
        List<ISelectableAdornerElement> Elements { get; }
    }

}
