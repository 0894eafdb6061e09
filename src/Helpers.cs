/*
 * Invokes an optional callback with zero to four arguments and does nothing when the callback is
 * null. GameManager routes its optional onComplete calls through Callback.
 */
using FullSerializer;
using System;
using UnityEngine;


public static class Helpers
{
    /// <summary>
    /// The caller evaluates the arguments before the null check, even when no callback is given.
    /// </summary>
    public static void CallbackWithValue<T>(System.Action<T> action, T value)
    {
        if (action != null) action(value);
    }

    public static void CallbackWithValue<T, T1>(System.Action<T, T1> action, T value, T1 value1)
    {
        if (action != null) action(value, value1);
    }

    public static void CallbackWithValue<T, T1, T2>(System.Action<T, T1, T2> action, T value, T1 value1, T2 value2)
    {
        if (action != null) action(value, value1, value2);
    }

    public static void CallbackWithValue<T, T1, T2, T3>(System.Action<T, T1, T2, T3> action, T value, T1 value1, T2 value2, T3 value3)
    {
        if (action != null) action(value, value1, value2, value3);
    }

    public static void Callback(System.Action action)
    {
        if (action != null) action();
    }
}
