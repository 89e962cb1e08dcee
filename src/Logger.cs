/*
 * Passes messages through to Unity's console log, as info or as an error.
 */
using UnityEngine;

public static class Logger
{
    public static void Log(string message) => Debug.Log(message);

    public static void LogError(string message) => Debug.LogError(message);
}
