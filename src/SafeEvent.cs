using System;

/// <summary>
/// Raises a delegate only when it has handlers, so callers need no null check.
/// </summary>
public static class SafeEvent
{
    public static void Invoke(Action action)
    {
        if (action != null)
        {
            action();
        }
    }

    public static void Invoke<T>(Action<T> action, T arg)
    {
        if (action != null)
        {
            action(arg);
        }
    }

    public static void Invoke<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        if (action != null)
        {
            action(arg1, arg2);
        }
    }
}
