/*
 * Tracks progress on a fixed set of achievements, keeps it in a SimpleJSON tree that is stored in
 * a file under the persistent data path, and turns completed achievements into awards. On Awake it
 * builds the achievement list from that file, collects the awards of unlocked, achieved
 * achievements, and sends their bitmask to the master client, which ORs each player's mask into
 * awardMask. Callers report progress through the Report, Set and Add methods, which all go through
 * UpdateValue to change both the Achievement and the JSON tree. Only SaveJsonFile writes to disk.
 * Five seconds after each load, achieved entries are pushed to Steam.
 */
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using SimpleJSON;

public class AchievementsManager : Singleton<AchievementsManager>
{
    PhotonView photonView;

    public List<Achievement> achievements;
    public JSONNode data;
    /// <summary>
    /// True when no achievement is left unachieved, so it is also true for an empty list.
    /// </summary>
    public bool HasCompletedAll { get => !achievements.Exists(a => !a.achieved); }
    public List<AwardType> awards;
    /// <summary>
    /// OR of the masks received from every player in the room, or only this client's own mask
    /// outside a room; ShopUnlock reads it.
    /// </summary>
    public int awardMask;
    string fileName;

    protected override void Awake()
    {
        base.Awake();
        Initialize();
    }

    void Initialize()
    {
        photonView = GetComponent<PhotonView>();
        fileName = Application.persistentDataPath + "/progression-data.oos";
        // Order matters: LoadAwards reads the list that LoadAchievements builds, and
        // SendMyAwardMask reads the awards list; photonView is fetched first because the RPC needs
        // it.
        LoadAchievements();
        LoadAwards();
        SendMyAwardMask();
    }

    /// <summary>
    /// Counts SetAwardMask calls on this client; maskReady turns true once the count equals the
    /// room's player count.
    /// </summary>
    int masksReceived = 0;
    public bool maskReady = false;
    /// <summary>
    /// Each AwardType sets the bit at its numeric value; C# masks int shift counts to 5 bits, so
    /// the values past 31 wrap around onto the low bits (see AwardType).
    /// </summary>
    void SendMyAwardMask()
    {
        // Example: an award whose numeric value is 3 contributes 1 << 3 = 8, and duplicate awards
        // set the same bit again.
        int mask = 0;
        foreach (AwardType type in awards)
        {
            mask |= (1 << (int)type);
        }

        // In a room the mask goes only to the master client, so only there does awardMask combine
        // all players; outside a room it is applied directly.
        if (PhotonNetwork.InRoom)
        {
            photonView.RPC("SetAwardMask", RpcTarget.MasterClient, mask);
        }
        else
        {
            SetAwardMask(mask);
        }
    }

    [PunRPC]
    void SetAwardMask(int mask)
    {
        // OR-merging means a repeated or overlapping mask can add bits but never clear them.
        awardMask |= mask;
        masksReceived++;
        if (PhotonNetwork.OfflineMode || PhotonNetwork.PlayerList.Length == 0 || PhotonNetwork.PlayerList.Length == masksReceived)
        {
            maskReady = true;
        }
    }

    public List<Achievement> GetUpdatedAchievements()
    {
        List<Achievement> list = achievements.FindAll(obj => !obj.shownAfterUpdated && obj.unlocked);
        // bool.CompareTo puts false before true; comparing y to x reverses that, so achieved
        // entries come first.
        list.Sort((x, y) => y.achieved.CompareTo(x.achieved));
        return list;
    }

    public List<Achievement> GetCurrentAchievements()
    {
        List<Achievement> list = achievements.FindAll(obj => !obj.achieved && obj.unlocked && !obj.hidden);
        // Sorts newest lastUpdated first; the gap is rounded to whole seconds, so entries updated
        // less than about half a second apart compare as equal.
        list.Sort((x, y) => Convert.ToInt32((y.lastUpdated - x.lastUpdated).TotalSeconds));
        return list;
    }

    public void ReportAchievement(string id)
    {
        Achievement a = achievements.Find(obj => obj.id == id);
        // Adds one, capped at maxValue.
        UpdateValue(a, Mathf.Min(a.currValue + 1, a.maxValue));
    }

    public void SetValueAchievement(string id, int value)
    {
        Achievement a = achievements.Find(obj => obj.id == id);
        UpdateValue(a, Mathf.Min(value, a.maxValue));
    }

    public void AddValueAchievement(string id, int value)
    {
        // An unknown id or a null list triggers a reload from the file, which replaces both the
        // list and data; an id still missing after that is ignored.
        if (achievements == null || achievements.Find(obj => obj.id == id) == null)
        {
            LoadAchievements();
        }
        Achievement a = achievements.Find(obj => obj.id == id);
        if (a != null)
        {
            UpdateValue(a, Mathf.Min(a.currValue + value, a.maxValue));
        }
    }

    public bool AwardAchieved(AwardType award)
    {
        return awards.Contains(award);
    }

    public bool ShopUnlock(AwardType award)
    {
        // Tests the room-wide awardMask, while AwardAchieved checks only this client's own awards
        // list.
        return (awardMask & (1 << (int)award)) != 0;
    }

    public void GiveAward(AwardType award)
    {
        // GiveAward changes only the local list; awardMask is not recomputed until SendMyAwardMask
        // runs again.
        if (!awards.Contains(award))
        {
            awards.Add(award);
        }
    }

    void UpdateValue(Achievement a, int value)
    {
        // Shared step for every progress change: it stores the value, timestamps it, then applies
        // the unlocked or locked rules below.
        a.currValue = value;
        a.lastUpdated = DateTime.Now;

        if (a.unlocked)
        {
            if (!a.achieved)
            {
                // Clearing the flag makes GetUpdatedAchievements list this entry again.
                a.shownAfterUpdated = false;
            }
            if (a.currValue >= a.maxValue && !a.achieved)
            {
                a.Achieve();
            }
        }
        else if (a.currValue >= a.maxValue)
        {
            // A locked achievement can't stay at its maximum. Example: maxValue 50 and value 50
            // become floor(50 × 0.9 to 0.99), between 45 and 49; with maxValue 1 the value drops
            // to 0.
            a.currValue = Mathf.FloorToInt(a.currValue * UnityEngine.Random.Range(0.9f, 0.99f));
        }

        // Changes only the in-memory tree; assigning through a missing key makes SimpleJSON create
        // that node.
        data[a.id]["currValue"] = a.currValue;
        data[a.id]["achieved"] = a.achieved;
        data[a.id]["lastUpdated"] = a.lastUpdated.ToString();
    }

    public void UpdateLastValue(Achievement a, int value)
    {
        // Records lastValue in both the object and data, with no clamping or achievement check.
        a.lastValue = value;
        data[a.id]["lastValue"] = value;
    }

    JSONNode LoadJsonFile()
    {
        // A missing file yields an empty object, so a first run starts with no saved progress.
        if (File.Exists(fileName))
        {
            string fileContent = "{}";
            StreamReader sr = File.OpenText(fileName);
            fileContent = sr.ReadToEnd();
            sr.Dispose();

            return JSON.Parse(fileContent);
        }
        return JSON.Parse("{}");
    }

    public void SaveJsonFile()
    {
        // Overwrites the whole file with the current tree.
        File.WriteAllText(fileName, data.ToString());
    }

    public int GetInt(string id, string value)
    {
        if (data == null)
        {
            data = JSON.Parse("{}");
        }

        // In SimpleJSON a missing key yields a placeholder that compares equal to null; writing
        // the default back afterwards means the key exists in data from then on.
        if (data[id] != null && data[id][value] != null)
        {
            return data[id][value].AsInt;
        }
        data[id][value] = 0;
        return 0;
    }

    public bool GetBool(string id, string value)
    {
        if (data == null)
        {
            data = JSON.Parse("{}");
        }

        if (data[id] != null && data[id][value] != null)
        {
            return data[id][value].AsBool;
        }
        data[id][value] = false;
        return false;
    }

    public DateTime GetDateTime(string id, string value)
    {
        if (data == null)
        {
            data = JSON.Parse("{}");
        }

        if (data[id] != null && data[id][value] != null)
        {
            DateTime res;
            // Values written by UpdateValue come from DateTime.ToString, so they use the current
            // culture's format; text that fails to parse is replaced with the current time.
            bool succ = DateTime.TryParse(data[id][value], out res);
            if (succ)
            {
                return res;
            }
            else
            {
                DateTime dt = DateTime.Now;
                data[id][value] = dt.ToString();
                return dt;
            }
        }
        else
        {
            DateTime dt = DateTime.Now;
            data[id][value] = dt.ToString();
            return dt;
        }
    }

    void LoadAchievements()
    {
        achievements = new List<Achievement>();
        // data is loaded before any Achievement is constructed, and each reload discards any
        // changes to data that were not saved.
        data = LoadJsonFile();

        // Constructor arguments: id, maxValue, then null, one Achievement or a list of them, then
        // one AwardType or a list of them.
        Achievement a1 = new Achievement("CompleteTutorial", 1, null, AwardType.BrownArmChair);
        achievements.Add(a1);

        Achievement a2 = new Achievement("PlayFewMatches", 3, null, AwardType.HeadFox);
        achievements.Add(a2);

        Achievement a3 = new Achievement("PlayMoreMatches", 8, a2, AwardType.HeadShark);
        achievements.Add(a3);

        Achievement a4 = new Achievement("PlayOnline", 1, null, AwardType.HeadSlug) ;
        achievements.Add(a4);

        Achievement a5 = new Achievement("WinSmallShip", 1, new List<Achievement> { }, new List<AwardType> { AwardType.SizeMedium,  AwardType.FurnitureSink});
        achievements.Add(a5);

        Achievement a6 = new Achievement("WinMediumShip", 1, a5, AwardType.SizeLarge);
        achievements.Add(a6);

        Achievement a7 = new Achievement("WinLargeShip", 1, new List<Achievement>{a6}, new List<AwardType> { AwardType.WeeklyChallenge, AwardType.HeadSloth });
        achievements.Add(a7);

        Achievement a8 = new Achievement("WinWeeklyChallenge", 1, a7, AwardType.GoldenMacrowave);
        achievements.Add(a8);

        Achievement a9 = new Achievement("WinWeeklyChallenge2", 3, a8, AwardType.GoldenBike);
        achievements.Add(a9);

        Achievement a10 = new Achievement("WinWeeklyChallenge3", 5, a9, AwardType.GoldenFridge);
        achievements.Add(a10);

        Achievement a11 = new Achievement("WinWeeklyChallenge4", 8, a10, AwardType.GoldenMixer);
        achievements.Add(a11);

        Achievement a12 = new Achievement("WinWeeklyChallenge5", 11, a11, AwardType.GoldenCleanerBot);
        achievements.Add(a12);

        Achievement a13 = new Achievement("NewFriend", 1, null, AwardType.HeadAlien);
        // Hidden entries are left out of GetCurrentAchievements but still count toward
        // HasCompletedAll.
        a13.hidden = true;
        achievements.Add(a13);

        Achievement a14 = new Achievement("SeaOfAliens4", 1, null, AwardType.AlienSpitter);
        achievements.Add(a14);

        Achievement a15 = new Achievement("SeaOfAliens1", 1, a14, AwardType.AlienSwimmer);
        achievements.Add(a15);

        Achievement a16 = new Achievement("SeaOfAliens2", 1, a15, AwardType.AlienBulky);
        achievements.Add(a16);

        Achievement a17 = new Achievement("SeaOfAliens3", 1, a16, AwardType.AlienSpiky);
        achievements.Add(a17);

        Achievement a18 = new Achievement("SeaOfAliens5", 1, a17, AwardType.AlienLeader);
        achievements.Add(a18);

        Achievement a19 = new Achievement("SeaOfAliens6", 1, a18, AwardType.AlienSnoozer);
        achievements.Add(a19);

        Achievement a20 = new Achievement("BuildWorkstations", 50, a5, AwardType.FurnitureBed);
        achievements.Add(a20);

        Achievement a21 = new Achievement("RecycleItems", 250, a5, AwardType.FurnitureRobotics);
        achievements.Add(a21);

        Achievement a22 = new Achievement("CookAliens", 40, a6, AwardType.FurnitureRefrigerator);
        achievements.Add(a22);

        Achievement a23 = new Achievement("ActivateRooms", 100, a6, AwardType.FurnitureMixer);
        achievements.Add(a23);

        Achievement a24 = new Achievement("SpendShop", 4000, a6, AwardType.FurnitureKitchenTable);
        achievements.Add(a24);

        Achievement a25 = new Achievement("StartSoloMatch", 1, null, AwardType.FurnitureDog);
        achievements.Add(a25);

        Achievement a26 = new Achievement("BuyMultipleBuckets", 1, a6, AwardType.FurnitureFloombaWater);
        achievements.Add(a26);

        Achievement a27 = new Achievement("FillRefrigeratorWithFood", 1, a6, AwardType.FurnitureFloombaFood);
        achievements.Add(a27);

        Achievement a29 = new Achievement("WinWithoutCooking", 1, new List<Achievement>() { a5 }, new List<AwardType>() { AwardType.FurniturePortraits });
        achievements.Add(a29);

        Achievement a31 = new Achievement("WinWithoutSleeping", 1, new List<Achievement>() { a5 }, new List<AwardType>() { AwardType.FurniturePlant });
        achievements.Add(a31);

        Achievement a32 = new Achievement("WinWithoutShopAppliances", 1, new List<Achievement>() { a5 }, new List<AwardType>() { AwardType.FurnitureTV });
        achievements.Add(a32);

        Achievement a33 = new Achievement("WinWithoutKillingAliens", 1, new List<Achievement>() { a5 }, new List<AwardType>() { AwardType.FurnitureLamp });
        achievements.Add(a33);

        Achievement a34 = new Achievement("WinWithoutShowering", 1, new List<Achievement>() { a5 }, new List<AwardType>() { AwardType.FurnitureBookshelf });
        achievements.Add(a34);

        // Unity's Invoke calls SteamSync by name after 5 seconds; each call to LoadAchievements
        // schedules another sync.
        Invoke("SteamSync", 5f);
    }

    public void SteamSync()
    {
        foreach (Achievement a in achievements)
        {
            // Does nothing unless Steam is initialized; stats are stored once for each achieved
            // entry.
            if (a.achieved && SteamManager.Initialized)
            {
                Steamworks.SteamUserStats.SetAchievement(a.id);
                Steamworks.SteamUserStats.StoreStats();
            }
        }
    }

    void LoadAwards()
    {
        // Rebuilt from scratch each time, so awards given through GiveAward since the last load
        // are dropped.
        awards = new List<AwardType>();
        foreach (Achievement a in achievements)
        {
            if (a.unlocked && a.achieved)
            {
                awards.AddRange(a.awards);
            }
        }
    }

    public void UnlocksAllAchievement()
    {
        if (achievements.Exists(obj => !obj.achieved)) //Hay achievements sin completar
        {
            foreach (Achievement a in achievements)
            {
                if (!a.achieved)
                    a.Achieve();
            }
            // Saved only when something was still unachieved; the awards list and awardMask stay
            // as they were.
            SaveJsonFile();
        }
    }

    public void ResetAllAchievement()
    {
        // With the file gone, reloading starts from a fresh empty tree; awardMask is zeroed before
        // the resend because SetAwardMask ORs into it.
        File.Delete(fileName);
        LoadAchievements();
        LoadAwards();
        awardMask = 0;
        SendMyAwardMask();
    }
}
