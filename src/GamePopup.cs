using UnityEngine;

/// <summary>
/// A popup over the run of the current level.
/// </summary>
public abstract class GamePopup : Popup
{
    [SerializeField]
    protected GameController game;
}
