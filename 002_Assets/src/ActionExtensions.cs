/*
 * Empty callbacks to use as default delegates, plus an invoker that keeps one failing subscriber
 * from stopping the others.
 */
global using ActionHelper = ActionExtensions;
using System;
using UnityEngine;
public static class ActionExtensions
{
    public static void NoAction()
    {
    }
    public static void NoAction<T>(T arg)
    {
    }
    public static void InvokeErrorSafe<T>(this Action<T> action, T arg)
    {
        // Handlers are called one by one, so each exception is logged and the later handlers still
        // run.
        Delegate[] invocationList = action.GetInvocationList();
        for (int i = 0; i < invocationList.Length; i++)
        {
            Action<T> handler = (Action<T>)invocationList[i];
            try
            {
                handler(arg);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }
}
