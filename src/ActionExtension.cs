/*
 * Extension methods that invoke an Action delegate of zero to four arguments only when it is not
 * null. Callers such as PoolObjects.Init can fire an optional callback without checking it for
 * null themselves.
 */
using System;

public static class ActionExtension {
    /// <summary>
    /// Runs the delegate when it is non-null and does nothing for null.
    /// </summary>
    public static void SafeInvokeOnce(this Action action)
    {
        if(action != null)
        {
            action();
            action = null;
        }
    }
    
    public static void SafeInvokeOnce<T>(this Action<T> action, T value)
    {
        if(action != null)
        {
            action(value);
            action = null;
        }
    }
    
    public static void SafeInvoke(this Action action)
    {
        if (action != null)
            action();
    }

    /// <summary>
    /// Each SafeInvoke overload passes its arguments through in order. A null delegate is skipped,
    /// but the caller has still evaluated the arguments.
    /// </summary>
    public static void SafeInvoke<T> (this Action<T> action, T value)
    {
        if (action != null)
            action(value);
    }

    public static void SafeInvoke<T1, T2> (this Action<T1, T2> action, T1 value1, T2 value2)
    {
        if (action != null)
            action(value1, value2);
    }

    public static void SafeInvoke<T1, T2, T3> (this Action<T1, T2, T3> action, T1 value1, T2 value2, T3 value3)
    {
        if (action != null)
            action(value1, value2, value3);
    }
    
    public static void SafeInvoke<T1, T2, T3, T4> (this Action<T1, T2, T3, T4> action, T1 value1, T2 value2, T3 value3, T4 value4)
    {
        if (action != null)
            action(value1, value2, value3, value4);
    }
    
    public static void OnceInvoke(this Action action)
    {
        if(action != null)
        {
            action();
            action = null;
        }
    }
}
