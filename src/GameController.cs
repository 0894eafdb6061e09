using System;
using UnityEngine;

/// <summary>
/// The run of the current level. The play that sets finishedLevel and Percent is not part of this project.
/// </summary>
public class GameController : MonoBehaviour
{
    public bool finishedLevel;
    /// <summary>
    /// How far the run got, 0 to 100.
    /// </summary>
    public int Percent;

    [SerializeField]
    private NotLivePopup notLivePopup;

    /// <summary>
    /// Spends a life when a replay costs one, and opens NotLivePopup instead when none is left. Spending from full
    /// energy starts the recharge clock now.
    /// </summary>
    public void Restart()
    {
        PlayerData playerData = SingletonMono<GameManager>.Instance.PlayerData;
        if (playerData.NeedReduceLive())
        {
            if (playerData.energy < 1)
            {
                notLivePopup.Enter(null);
                return;
            }
            if (playerData.energy >= SingletonMono<GameConfig>.Instance.MaxEnergy)
            {
                playerData.lastReceiveLifeTime = DateTime.Now;
            }
            playerData.energy--;
            playerData.SaveData();
        }
        foreach (GamePopup popup in FindObjectsOfType<GamePopup>())
        {
            popup.Active = false;
        }
        SingletonMono<BackKeyManager>.Instance.currentPopup = null;
        finishedLevel = false;
        Percent = 0;
        Bootstrap.StateMachine.ChangeState(Bootstrap.State.Game, true);
    }
}
