/*
 * Small helpers for iterating arrays and lists by callback, reading their ends and searching them.
 * The array and List<T> overloads index directly, while the IEnumerable version enumerates.
 */
using System;
using System.Collections.Generic;

public static class CollectionExtensions {
    public static IEnumerable<T> each<T>(this IEnumerable<T> collection, Action<T> handler) {
        foreach (var item in collection) {
            handler(item);
        }

        // Returns the same collection that was passed in so calls can be chained; a lazy sequence
        // would be enumerated again by whoever consumes it.
        return collection;
    }

    public static void each<T>(this T[] list, Action<T> handler) {
        for (int i = 0; i < list.Length; i++) {
            handler(list[i]);
        }
    }
    public static void each<T>(this T[] list, Action<int, T> handler) {
        for (int i = 0; i < list.Length; i++) {
            handler(i, list[i]);
        }
    }

    public static void each<T>(this List<T> list, Action<T> handler) {
        for (int i = 0; i < list.Count; i++) {
            handler(list[i]);
        }
    }

    public static T FirstItem<T>(this List<T> list) {
        if (list.Count > 0) {
            return list[0];
        }
        // An empty list yields default(T), which is null for reference types and 0 for numbers;
        // LastItem does the same.
        return default(T);
    }
    public static T LastItem<T>(this List<T> list) {
        if (list.Count > 0) {
            return list[list.Count - 1];
        }
        return default(T);
    }

    public static bool Contains<T>(this T[] array, T element) {
        var result = false;
        // A null array counts as not containing the element.
        if (array != null) {
            for (var i = 0; i < array.Length; i++) {
                if (array[i].Equals(element)) {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }

    public static  T Find<T>(this T[] array, Func<T, bool> test) {
        for (var i = 0; i < array.Length; i++) {
            if (test(array[i])) {
                return array[i];
            }
        }
        // No match returns default(T), which can't be told apart from a matching default value.
        return default(T);
    }
}
