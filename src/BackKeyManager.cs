using UnityEngine;

/// <summary>
/// The back key closes the popup that is tracked.
/// </summary>
public class BackKeyManager : SingletonMono<BackKeyManager>
{
    public Popup currentPopup;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && currentPopup != null)
        {
            currentPopup.Exit();
        }
    }
}
