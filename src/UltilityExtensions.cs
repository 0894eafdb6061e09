/*
 * Logs a message as an error only while the GameManager instance's printDebug is set.
 */
using UnityEngine;

public static class UltilityExtensions
{
    public static void Print(this MonoBehaviour behavior, string message)
    {
        if (GameManager.getInstance().printDebug == true)
        {
            Debug.LogError(message);
        }
    }
}
