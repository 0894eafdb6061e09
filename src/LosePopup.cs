/*
 * Popup shown after a loss. Entering it shows the level and game.Percent in a label and a progress
 * slider, Replay restarts the game after a short delay, and Exit sends the state machine back to
 * the level list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LosePopup : GamePopup
{
    public Text percentText;

    [SerializeField]
    private ProgressSlide progressSlide;

    [SerializeField]
    private Animator animator;

    public override void Enter(object data)
    {
        base.Enter(data);
        // The level is shown one-based, so a CurrentLevel of 4 displays "Level 5".
        percentText.text = "Level " + (SingletonMono<GameManager>.Instance.PlayerData.CurrentLevel +1)+  ": " + game.Percent+"%";
        // Percent is on a 0–100 scale, so it is divided by 100 for the slider; for example, 40
        // becomes 0.4.
        progressSlide.UpdateProgress(game.Percent / 100f);
    }

    public void Replay()
    {
        StartCoroutine(IEReplay());
    }

    public override void Exit()
    {
        base.Exit();
        Bootstrap.StateMachine.ChangeState(Bootstrap.State.Levels, true);
    }

    IEnumerator IEReplay()
    {
        // The replay animation is triggered only when a life must be taken, but the 0.5 s wait
        // runs either way before the restart.
        if(SingletonMono<GameManager>.Instance.PlayerData.NeedReduceLive())
        {
            animator.SetTrigger("replay");
        }   
        yield return new WaitForSeconds(0.5f);
        game.Restart();

    }

}
