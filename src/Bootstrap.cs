using UnityEngine;

/// <summary>
/// The start: the first scene's object. It makes the StateMachine over the screens and enters Levels.
/// </summary>
public class Bootstrap : MonoBehaviour
{
    public enum State
    {
        Levels,
        Game
    }

    public static StateMachine StateMachine;

    [SerializeField]
    private GameObject levelsScreen;
    [SerializeField]
    private GameObject gameScreen;

    private void Awake()
    {
        StateMachine = new StateMachine(levelsScreen, gameScreen);
    }

    private void Start()
    {
        StateMachine.ChangeState(State.Levels, false);
    }
}
