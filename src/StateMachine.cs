using UnityEngine;

/// <summary>
/// Shows the screen of the current state and hides the others. Screens are given in the order of Bootstrap.State.
/// </summary>
public class StateMachine
{
    private readonly GameObject[] screens;

    public Bootstrap.State Current { get; private set; }

    public StateMachine(params GameObject[] screens)
    {
        this.screens = screens;
    }

    public void ChangeState(Bootstrap.State state, bool showLoading)
    {
        if (showLoading)
        {
            SceneManager.Instance.ShowLoading();
        }
        Current = state;
        for (int i = 0; i < screens.Length; i++)
        {
            screens[i].SetActive(i == (int)state);
        }
        if (showLoading)
        {
            SceneManager.Instance.HideLoading();
        }
    }
}
