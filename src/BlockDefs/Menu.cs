/*
 * Models a menu tree whose leaves carry values of type T and whose submenus carry data of type M,
 * and it enumerates the leaf values as one flat sequence. Menu and SubMenu both hand enumeration
 * to MenuEnumerator. MenuEnumerator walks the tree depth-first in item order, using an explicit
 * stack of EnumeratorLevel positions, and it never yields submenu data. For example, items a,
 * SubMenu(m, b, c), d yield a, b, c, d.
 */
using System.Collections;
using System.Collections.Generic;

namespace BlockDefs {
    public class Menu <T,M> : IEnumerable<T> {

        // menu data
        public readonly MenuOrItem<T,M>[] menuItems;
        
        // convenience for verbose writers such as serialisation
        public Menu(params MenuOrItem<T,M>[] menuItems) {
            // Stores the caller's array itself, so later changes to that array show up in later
            // enumerations.
            this.menuItems = menuItems;
        }
        
        // IEnumerable<T> :
        IEnumerator IEnumerable.GetEnumerator() {
            return MenuEnumerator.MakeEnumerator(menuItems);
        }
        IEnumerator<T> IEnumerable<T>.GetEnumerator() {
            return MenuEnumerator.MakeEnumerator(menuItems);
        }
    }

    public abstract class MenuOrItem <T,M> {}

    public class SubMenu <T,M> : MenuOrItem<T,M>, IEnumerable<T> {
        public readonly M menuData;
        public readonly MenuOrItem<T,M>[] menuItems;
        
        // convenience for verbose writers such as serialisation
        public SubMenu(M menuData, params MenuOrItem<T,M>[] menuItems) {
            this.menuItems = menuItems;
            this.menuData = menuData;
        }
        
        // IEnumerable<T> :
        IEnumerator IEnumerable.GetEnumerator() {
            return MenuEnumerator.MakeEnumerator(menuItems);
        }
        IEnumerator<T> IEnumerable<T>.GetEnumerator() {
            return MenuEnumerator.MakeEnumerator(menuItems);
        }
    }

    public class MenuItem <T,M> : MenuOrItem<T,M> {
        public readonly T value;
        
        public MenuItem(T value) {
            this.value = value;
        }
    }

    class MenuEnumerator {

        /// <summary>
        /// As an iterator, this runs nothing until the first MoveNext. A null root yields an empty
        /// sequence.
        /// </summary>
        public static IEnumerator<T> MakeEnumerator<T,M>(MenuOrItem<T,M>[] rootItems) {
            var stack = new Stack<EnumeratorLevel<T,M>>();
            MenuOrItem<T,M>[] currentLevel = rootItems;
            EnumeratorLevel<T,M> currentLevelData;
            MenuOrItem<T,M> currentItem;
            if (currentLevel == null) {
                yield break;
            }
            // top level
            stack.Push(new EnumeratorLevel<T,M>{items=currentLevel,pos=0});
            while (stack.Count > 0) {
                // are there entries left on current level?
                currentLevelData = stack.Peek();
                currentLevel = currentLevelData.items;
                // A level whose array is null or exhausted is popped, so the walk resumes at the
                // parent's next item.
                if (currentLevel == null || currentLevelData.pos >= currentLevel.Length) {
                    // go up one level
                    stack.Pop();
                    continue;
                }
                // go to next position on current level
                currentItem = currentLevel[currentLevelData.pos++];
                
                if (currentItem is MenuItem<T,M>) {
                    yield return ((MenuItem<T,M>) currentItem).value;
                } else if (currentItem is SubMenu<T,M>) {
                    // Descends into the submenu, whose items are yielded before the rest of the
                    // current level. Items of any other MenuOrItem subclass are skipped.
                    stack.Push(new EnumeratorLevel<T,M>{items=((SubMenu<T,M>) currentItem).menuItems,pos=0});
                }
            }
        }
    }
    
    class EnumeratorLevel <T,M> {
        public MenuOrItem<T,M>[] items;
        public int pos;
    }
}
