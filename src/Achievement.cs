/*
 * Holds one achievement's progress, prerequisites and awards. Both constructors load its stored
 * state from AchievementsManager by id. Achieve marks it earned, grants its awards, reports it to
 * Steam when available and sends an analytics event. Title and description come from localization
 * keys built from the id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using SelvoVik.OutOfSpace.UI;

public class Achievement
{
    public string id;

    public int lastValue;
    public int currValue;
    public int maxValue;

    public bool achieved;

    public List<Achievement> prerequesites;
    public List<AwardType> awards;

    public DateTime lastUpdated;

    public bool shownAfterUpdated = false;

    public bool hidden = false;

    public Achievement(String id, int maxValue, Achievement prerequesite, AwardType award)
    {
        this.id = id;
        this.maxValue = maxValue;

        // A null prerequisite leaves prerequesites null, which unlocked treats as having no
        // prerequisites.
        if (prerequesite != null)
            this.prerequesites = new List<Achievement>() { prerequesite};

        this.awards = new List<AwardType>() { award };

        Initialize();
    }

    public Achievement(String id, int maxValue, List<Achievement> prerequesites, List<AwardType> awards)
    {
        this.id = id;
        this.maxValue = maxValue;
        this.prerequesites = prerequesites;
        this.awards = awards;
        Initialize();
    }

    /// <summary>
    /// Loads the stored progress for this id from AchievementsManager, so that singleton must exist
    /// before an Achievement is built; shownAfterUpdated is then set true whatever was stored.
    /// </summary>
    void Initialize()
    {
        currValue = AchievementsManager.Instance.GetInt(id, "currValue");
        achieved = AchievementsManager.Instance.GetBool(id, "achieved");
        lastUpdated = AchievementsManager.Instance.GetDateTime(id, "lastUpdated");
        lastValue = AchievementsManager.Instance.GetInt(id, "lastValue");
        shownAfterUpdated = true;
    }

    /// <summary>
    /// Sets the achieved entry in the manager's data dictionary but makes no save call itself;
    /// Steam is only updated when SteamManager is initialized.
    /// </summary>
    public void Achieve()
    {
        achieved = true;
        AchievementsManager.Instance.data[id]["achieved"] = true;

        foreach (AwardType award in awards)
            AchievementsManager.Instance.GiveAward(award);

        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement(id);
            SteamUserStats.StoreStats();
        }

        Dictionary<string, object> allDataCollected = new Dictionary<string, object>()
        {
            { "AchievementID", id },
            { "matchesPlayedAllTime", PlayerPrefs.GetInt("matchesPlayedAllTime") },
            { "allPlayedTime", PlayerPrefs.GetFloat("allPlayedTime") }
        };

        AnalyticsManager.SendAnalytics("AchievementUnlocked", allDataCollected);
    }


    public string title
    {
        get { return Localization.Instance.Get("Achievement-" + id); }
    }
    public string description
    {
        get { return Localization.Instance.Get("Achievement-" + id + "-Description"); }
    }

    public bool unlocked
    {
        // True when there are no prerequisites or every one is achieved; an empty list also counts
        // as unlocked, since Exists finds nothing.
        get { return this.prerequesites == null || !prerequesites.Exists(obj => obj.achieved == false) ; }
    }
}
