/*
 * TryAdd appends only items not already in the list; TryRemove removes the first match when one
 * exists.
 */
using System.Collections.Generic;

public static class ListExtensions
{
    public static void TryRemove<T>(this List<T> list, T item)
    {
        if (list.Contains(item))
        {
            list.Remove(item);
        }
    }

    public static void TryAdd<T>(this List<T> list, T item)
    {
        if (!list.Contains(item))
        {
            list.Add(item);
        }
    }
}
