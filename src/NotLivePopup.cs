/*
 * Popup shown when the player has no lives. Exiting returns to the level list, and Get10Lives
 * plays a rewarded ad whose callback adds the energy amount set in GameConfig and restarts the
 * game.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotLivePopup : GamePopup
{
    public override void Enter(object data)
    {
        base.Enter(data);
        Debug.LogError("Not lives");
        
    }

    public override void Exit()
    {
        base.Exit();
        
        Bootstrap.StateMachine.ChangeState(Bootstrap.State.Levels, true);
    }
    public void Get10Lives()
    {
        SingletonMono<AdsManager>.Instance.ShowRewardedVideo(() =>
        {
            SingletonMono<GameManager>.Instance.PlayerData.AddEnergy(SingletonMono<GameConfig>.Instance.NumEnergyGetFromAds);
            game.Restart();
        });
    }

}
