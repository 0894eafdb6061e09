/*
 * Popup that, when entered, adds energy to the player data, shows how much was given and plays a
 * reward sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveRewardPopup : GamePopup
{

    public Text messageText;

    public override void Enter(object data)
    {
        base.Enter(data);
        bool canGetStar = ((SingletonMono<GameManager>.Instance.PlayerData.GetOwnedLevels(SingletonMono<GameManager>.Instance.PlayerData.currentLevel+1) < 0 && SingletonMono<GameManager>.Instance.PlayerData.GetOwnedLevels(SingletonMono<GameManager>.Instance.PlayerData.currentLevel + 2) <= 0));
        // A finished level gives 1 energy and an unfinished one gives 3, and the message text is
        // set to match the amount added.
        if (game.finishedLevel)
        {
            messageText.text = "YOU JUST GOT 1";
            SingletonMono<GameManager>.Instance.PlayerData.AddEnergy(1);
        }
        else
        {
            messageText.text = "YOU JUST GOT 3";
            SingletonMono<GameManager>.Instance.PlayerData.AddEnergy(3);
        }
        SoundManager.getInstance().PlaySfxByName("get_star_2");
    }

}
