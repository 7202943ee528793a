/*
 * Builds a horizontally scrolling list of achievement award pages, with a matching row of bullet
 * buttons, each time the object is enabled, and lets players step through the pages. OnEnable
 * discards the old pages and sorts a copy of the achievement list. It then creates one page per
 * award and one bullet per page, and opens on the last page earned. ShowItem alone moves the list,
 * stores the current index and updates which bullets can be clicked. Update drives it from Rewired
 * navigation actions and also handles closing and the credits.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CompendiumUI : MonoBehaviour
{
    public GameObject uiItemPrefab;
    public Transform listParent;
    public GameObject uiBulletPointPrefab;
    public Transform bulletParent;

    public float initialPositionX;
    public float offsetAmountPerUIItem;

    /// <summary>
    /// Pages from the previous enable; OnEnable destroys them before rebuilding.
    /// </summary>
    private List<AchievementUIItem> achievementUIItems;
    /// <summary>
    /// Current page index; every change goes through ShowItem.
    /// </summary>
    private int idx;

    public GameObject creditsButton;

    void OnEnable()
    {
        if (achievementUIItems != null)
        {
            foreach (var achievementUIItem in achievementUIItems)
            {
                Destroy(achievementUIItem.gameObject);
            }
        }
        achievementUIItems = new List<AchievementUIItem>();

        // The credits button only appears once every achievement is complete.
        creditsButton.SetActive(AchievementsManager.Instance.HasCompletedAll);

        List<Achievement> sortedAchievements = new List<Achievement>(AchievementsManager.Instance.achievements);
        // Achieved entries sort first, and within each group unlocked ones come before locked
        // ones, because the 1000 weight outranks the 100 weight; List.Sort is not stable, so order
        // inside a group is not preserved.
        sortedAchievements.Sort((x,y)=> y.achieved.CompareTo(x.achieved) * 1000 + y.unlocked.CompareTo(x.unlocked) * 100);

        int lastAchievedIdx = -1;
        foreach (var achievement in sortedAchievements)
        {
            // Hidden achievements stay out of the list until they are earned.
            if (achievement.hidden && !achievement.achieved)
            {
                continue;
            }

            // Each award gets its own page, which is given its award index i.
            for (int i = 0; i < achievement.awards.Count; i++)
            {
                AchievementUIItem uiItem = Instantiate(uiItemPrefab, listParent).GetComponent<AchievementUIItem>();
                achievementUIItems.Add(uiItem);
                uiItem.Initialize(achievement, i, true);
                uiItem.awardFrame.SetActive(achievement.achieved);

                if (!achievement.unlocked)
                {
                    uiItem.lockedImage.SetActive(true);
                }
            }

            // Counts award pages. It starts at -1 so that one such page yields 0.
            if (achievement.unlocked && achievement.achieved)
            {
                lastAchievedIdx += achievement.awards.Count;
            }
        }

        // Destroy is deferred to the end of the frame, so childCount and indices stay stable
        // during this loop; the old bullets are then detached so ShowItem sees only the new ones.
        for (int i = 0; i < bulletParent.childCount; i++)
        {
            Destroy(bulletParent.GetChild(i).gameObject);
        }
        bulletParent.DetachChildren();
        for (int i = 0; i < achievementUIItems.Count; i++)
        {
            Button bullet = Instantiate(uiBulletPointPrefab, bulletParent).GetComponent<Button>();
            // The index is kept in the name because the lambda would otherwise capture the for
            // loop's single shared i, which ends at Count.
            bullet.name = i.ToString();
            bullet.onClick.AddListener(() =>
            {
                ShowItem(int.Parse(bullet.name));
            });
            // ShowItem below sets the real interactable states.
            bullet.interactable = false;
        }

        // Opens on the last earned page, since achieved and unlocked entries sort to the front;
        // with earned achievements of 2 and 1 awards the count is -1 + 3 = 2, and with none earned
        // Max turns -1 into 0.
        ShowItem(Mathf.Max(0, lastAchievedIdx));
    }

    void Update()
    {
        // The index checks keep idx between 0 and Count - 1; with no pages, none of the moves
        // fire.
        if (LeftPressed() && idx > 0)
        {
            ShowItem(idx - 1);
        }
        else if (RightPressed() && idx < achievementUIItems.Count - 1)
        {
            ShowItem(idx + 1);
        }
        else if (HomePressed() && idx > 0)
        {
            ShowItem(0);
        }
        else if (EndPressed() && idx < achievementUIItems.Count - 1)
        {
            ShowItem(achievementUIItems.Count - 1);
        }

        if (ClosePressed())
        {
            CloseWindow();
        }

        // ShowCredits does nothing unless every achievement is complete.
        if (UseItemPressed())
        {
            ShowCredits();
        }
    }

    public void CloseWindow()
    {
        // Brings back the main menu's parent object before hiding this window.
        MainMenu.Instance.transform.parent.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    public void ShowCredits()
    {
        if (AchievementsManager.Instance.HasCompletedAll)
        {
            MainMenu.Instance.gameCreditsUI.SetActive(true);
            MainMenu.Instance.transform.parent.gameObject.SetActive(true);
            MainMenu.Instance.gameObject.SetActive(false);
            gameObject.SetActive(false);
            // Records that the credits have been viewed.
            PlayerPrefs.SetInt("ViewedGameCredits", 1);
        }
    }

    void ShowItem(int idx)
    {
        AudioManager.PlayUISound(UISound.RewardSwipe);
        this.idx = idx;
        // Slides the list so page idx is in view: its local x becomes initialPositionX + idx *
        // offsetAmountPerUIItem, for example 100 + 2 * -500 = -900.
        LeanTween.moveX(listParent.gameObject, initialPositionX + idx * offsetAmountPerUIItem, 0.3f).setMoveLocal();

        for (int i = 0; i < bulletParent.childCount; i++)
        {
            // The current page's bullet is disabled and every other bullet can be clicked.
            bulletParent.GetChild(i).GetComponent<Button>().interactable = i != idx;
        }
    }

    bool LeftPressed()
    {
        foreach (Rewired.Player player in Rewired.ReInput.players.AllPlayers)
        {
            if (player.GetButtonDown("NavigateLeft"))
            {
                return true;
            }
        }

        // Left and right navigation also accept input from the Rewired system player.
        Rewired.Player p = Rewired.ReInput.players.GetSystemPlayer();
        if (p.GetButtonDown("NavigateLeft"))
        {
            return true;
        }

        return false;
    }

    bool RightPressed()
    {
        foreach (Rewired.Player player in Rewired.ReInput.players.AllPlayers)
        {
            if (player.GetButtonDown("NavigateRight"))
            {
                return true;
            }
        }

        Rewired.Player p = Rewired.ReInput.players.GetSystemPlayer();
        if (p.GetButtonDown("NavigateRight"))
        {
            return true;
        }

        return false;
    }

    bool HomePressed()
    {
        foreach (Rewired.Player player in Rewired.ReInput.players.AllPlayers)
        {
            // Home and End jumps are mapped to the category actions.
            if (player.GetButtonDown("CategoryLeft"))
            {
                return true;
            }
        }
        return false;
    }

    bool EndPressed()
    {
        foreach (Rewired.Player player in Rewired.ReInput.players.AllPlayers)
        {
            if (player.GetButtonDown("CategoryRight"))
            {
                return true;
            }
        }
        return false;
    }

    bool UseItemPressed()
    {
        foreach (Rewired.Player player in Rewired.ReInput.players.AllPlayers)
        {
            if (player.GetButtonDown("UseItem"))
            {
                return true;
            }
        }
        return false;
    }

    bool ClosePressed()
    {

        foreach (Rewired.Player player in Rewired.ReInput.players.AllPlayers)
        {
            if (player.GetButtonDown("Drop"))
            {
                // Only the Rewired path plays the return sound; the Escape key closes silently.
                AudioManager.PlayUISound(UISound.Return);
                return true;
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            return true;
        }

        return false;
    }
}
