using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The weekly challenge. Its seed comes from the current week (ISO year * 100 + ISO week, in
/// UTC), so every player gets the same ship, mutations and challenges during a week, and
/// LoopManager records each won seed once in PlayerPrefs "challengesCompleted". This week's
/// challenges are drawn from challengePool with the seed. While isOn, spawners and the shop
/// hand their work to the delegates that active challenges register.
/// </summary>
public class ChallengeManager : MonoBehaviour
{
    public static ChallengeManager Instance;

    public bool isOn;
    public int challengeSeed;

    /// <summary>Every challenge the game knows.</summary>
    public List<Challenge> challengePool = new List<Challenge>();
    /// <summary>This week's challenges.</summary>
    public List<Challenge> challenges = new List<Challenge>();

    /// <summary>Makes a morphed object in place of the prefab named (sender, prefab, position,
    /// rotation).</summary>
    public Action<object, string, Vector3, Quaternion> ObjectMorph;
    /// <summary>Rewrites the shop list after a purchase.</summary>
    public Action<List<ConstructableShopData>> Shop;
    /// <summary>Changes a player's moveSpeed before it moves.</summary>
    public Action<PlayerCharacter> PlayerSpeed;

    void Awake()
    {
        Instance = this;
        SetWeek();
    }

    public void ActivateChallenges(bool on)
    {
        SetWeek();
        isOn = on;
    }

    void SetWeek()
    {
        DateTime today = DateTime.UtcNow;
        challengeSeed = ISOWeek.GetYear(today) * 100 + ISOWeek.GetWeekOfYear(today);

        challenges.Clear();
        if (challengePool.Count > 0)
        {
            challenges.Add(challengePool[challengeSeed % challengePool.Count]);
        }
    }

    public string GetWeeklyChallengeTitle()
    {
        return Localization.Instance.Get("UI-WeeklyChallenge-Title").Replace("{x}", (challengeSeed % 100).ToString());
    }

    /// <summary>
    /// The base rule (a large ship with every alien mutation) and a line per challenge.
    /// </summary>
    public string GetWeeklyChallengeText()
    {
        string text = Localization.Instance.Get("UI-WeeklyChallenge-Description");
        foreach (Challenge challenge in challenges)
        {
            text += "\n" + Localization.Instance.Get(challenge.descriptionKey);
        }
        return text;
    }

    public bool HasActiveChallengeOfType(ChallengeType type)
    {
        return isOn && challenges.Exists(c => c.Type == type);
    }

    public List<Challenge> GetAllActiveChallengesOfType(ChallengeType type)
    {
        if (!isOn)
            return new List<Challenge>();
        return challenges.FindAll(c => c.Type == type);
    }
}
