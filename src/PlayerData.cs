using System;
using System.Collections.Generic;

/// <summary>
/// The player's saved state. GameManager saves it without the encryption key.
/// </summary>
public class PlayerData
{
    public int energy;
    public int currentLevel;
    public int currentCharacter;
    public bool isVip;
    public bool isRemoveAds;
    public bool received;
    public DateTime lastTime;
    public DateTime happyHourTime;
    public DateTime happyHourEnd;
    public DateTime nextHappyHour;
    public DateTime timeFreeLiveADay;
    public DateTime lastReceiveLifeTime;
    public List<int> ownedCharacters = new List<int>();
    /// <summary>
    /// The stars saved for each level, by level index.
    /// </summary>
    public List<int> ownedLevels = new List<int>();

    public PlayerData()
    { }

    /// <summary>
    /// A new player with that many lives; the recharge clock starts now.
    /// </summary>
    public PlayerData(int energy)
    {
        this.energy = energy;
        lastReceiveLifeTime = DateTime.Now;
    }

    public int CurrentLevel { get { return currentLevel; } }

    /// <summary>
    /// No cap: purchases may pass MaxEnergy.
    /// </summary>
    public void AddEnergy(int amount)
    {
        energy += amount;
    }

    public void SaveData()
    {
        SingletonMono<GameManager>.Instance.SavePlayerData();
    }

    public void SetOwnedCharacter(int id)
    {
        if (!ownedCharacters.Contains(id))
        {
            ownedCharacters.Add(id);
        }
    }

    /// <summary>
    /// The stars saved for that level, -1 for a level not owned.
    /// </summary>
    public int GetOwnedLevels(int level)
    {
        return level >= 0 && level < ownedLevels.Count ? ownedLevels[level] : -1;
    }

    /// <summary>
    /// A replay costs a life unless the player is VIP, holds a free-lives day or is inside a happy hour.
    /// </summary>
    public bool NeedReduceLive()
    {
        return !isVip && DateTime.Now > timeFreeLiveADay && DateTime.Now > happyHourEnd;
    }
}
