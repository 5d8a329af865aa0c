/*
 * Static extension helpers for null-or-empty checks on strings, arrays and collections,
 * null-guarded delegate calls, random list picks and string-to-enum conversion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace VALVAVEL.Utils
{
    public static class VALVAVEL_Extensions
    {
        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        public static bool IsNullOrEmpty<T>(this T[] arr)
        {
            return (arr == null) || (arr.Length == 0);
        }

        public static bool IsNullOrEmpty<T>(this ICollection<T> arr)
        {
            return (arr == null) || (arr.Count == 0);
        }

        public static void InvokeSafe(this System.Action action)
        {
            if (action != null)
            {
                action();
            }
        }

        public static void InvokeSafe<T>(this System.Action<T> action, T arg1)
        {
            if (action != null)
            {
                action(arg1);
            }
        }

        public static void InvokeSafe<T, U>(this System.Action<T, U> action, T arg1, U arg2)
        {
            if (action != null)
            {
                action(arg1, arg2);
            }
        }

        public static void InvokeSafe<T, U, I>(this System.Action<T, U, I> action, T arg1, U arg2, I arg3)
        {
            if (action != null)
            {
                action(arg1, arg2, arg3);
            }
        }

        public static T GetRandomElement<T>(this List<T> list)
        {
            // Random.Range with int arguments excludes its upper bound, so the index runs from 0
            // to Count-1. An empty list gives index 0, and the indexer throws.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static T PopRandomElement<T>(this List<T> list)
        {
            T elem = list.GetRandomElement();
            // Remove deletes the first element equal to the pick, so with duplicate values an
            // earlier equal copy goes instead, and the remaining contents are the same.
            list.Remove(elem);
            return elem;
        }

        public static TEnum ToEnum<TEnum>(this string strEnumValue, TEnum defaultValue)
        {
            // IsDefined accepts only an exact, case-sensitive member name, so unknown text returns
            // defaultValue instead of reaching Parse. A null string makes IsDefined throw.
            if (!Enum.IsDefined(typeof(TEnum), strEnumValue))
                return defaultValue;

            return (TEnum)Enum.Parse(typeof(TEnum), strEnumValue);
        }

    }
}
