/*
 * Shows the achievements AchievementsManager reports as updated, one card per award, and walks the
 * player through them. OnEnable creates every card, saves the manager's JSON file and starts
 * UpdateRoutine. The routine fades each card in, animates its count from lastValue to currValue,
 * waits for confirmation when an award was earned and slides the list to the next card. After the
 * last card the player can browse left and right, and confirming returns to the main menu through
 * LoopManager and hides this UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using SelvoVik.OutOfSpace.UI;

public class AchievementsUpdateUI : MonoBehaviour
{
    public GameObject uiItemPrefab;
    public Transform listParent;
    public GameObject pressStartLabel;

    public float initialPositionX;
    public float offsetAmountPerUIItem;

    /// <summary>
    /// One card per award of each updated achievement, in display order; UpdateRoutine indexes it
    /// by position.
    /// </summary>
    List<AchievementUIItem> achievementUIItems;

    void OnEnable()
    {
        pressStartLabel.SetActive(false);

        achievementUIItems = new List<AchievementUIItem>();

        List<Achievement> updatedAchievements = AchievementsManager.Instance.GetUpdatedAchievements();

        foreach (Achievement ua in updatedAchievements)
        {
            // An achievement with several awards gets one card per award, each starting at
            // lastValue and dimmed to 0.1 alpha until its turn.
            for (int awardIndex = 0; awardIndex < ua.awards.Count; awardIndex++)
            {
                AchievementUIItem newUIItem = Instantiate(uiItemPrefab, listParent).GetComponent<AchievementUIItem>();
                achievementUIItems.Add(newUIItem);

                newUIItem.Initialize(ua, awardIndex, false);

                newUIItem.canvasGroup.alpha = 0.1f;
            }
        }

        AchievementsManager.Instance.SaveJsonFile();

        StartCoroutine(UpdateRoutine());
    }

    /// <summary>
    /// idx is the card on show; the outer loop only moves it forward, and once it reaches the last
    /// card the browse loop takes over and leaves only by yield break.
    /// </summary>
    IEnumerator UpdateRoutine()
    {
        int idx = 0;

        while (true)
        {
            AchievementUIItem currItem = achievementUIItems[idx];
            LeanTween.alphaCanvas(currItem.GetComponent<CanvasGroup>(), 1, 0.3f);

            yield return new WaitForSeconds(0.6f);

            LeanTween.scale(currItem.gameObject, currItem.transform.localScale * 1.08f, 0.4f).setEasePunch();

            AudioManager.PlayUISound(UISound.RewardStart);

            // Only cards whose progress bar Initialize activated (maxValue above 1) animate their
            // count.
            if (currItem.progressionGO.activeSelf)
            {
                float timer = 2.5f;

                int maxValue = currItem.achievement.currValue;
                int minValue = currItem.achievement.lastValue;

                float value = minValue;

                int loopSFX = AudioManager.PlayLoop("event:/02_UI/01_General_UI/reward_loop");

                // The loop stops with timer just above 0, so the bar is set to currValue after it.
                while (timer > 0)
                {
                    // t runs from 1 down to 0, so value moves from lastValue to currValue over 2.5
                    // seconds; with lastValue 2, currValue 6 and 1.25 seconds left, value is 4.
                    value = Mathf.Lerp(maxValue, minValue, timer / 2.5f);

                    currItem.UpdateProgressionBar(value);

                    timer -= Time.deltaTime;

                    yield return null;
                }

                currItem.UpdateProgressionBar(maxValue);
                AudioManager.StopLoop(loopSFX);

                // Only cards with a progress bar mark the achievement as shown here.
                currItem.achievement.shownAfterUpdated = true;
            }
            else
            {
                yield return new WaitForSeconds(2);
            }

            // Cards of an achieved achievement reveal the award frame by fading it in from fully
            // transparent.
            if (currItem.achievement.achieved)
            {
                currItem.awardFrame.SetActive(true);
                currItem.awardFrame.GetComponent<CanvasGroup>().alpha = 0;
                LeanTween.alphaCanvas(currItem.awardFrame.GetComponent<CanvasGroup>(), 1, 0.3f);

                // Blocks on each earned award until confirm; the frame after it passes, so the same
                // press is not seen again by the browse loop below.
                while (true)
                {
                    pressStartLabel.SetActive(true);

                    //Wait for player to confirm the reward
                    if (ConfirmPressed())
                    {
                        break;
                    }

                    yield return null;
                }

                pressStartLabel.SetActive(false);
                yield return null;
            }

            // Reaching the last card switches to browsing, where left and right stop at the ends
            // of the list.
            if (idx + 1 >= achievementUIItems.Count)
            {
                pressStartLabel.SetActive(true);

                while (true)
                {
                    //Wait for player to swipe to see other achievements // or press start to proceed
                    if (LeftPressed() && idx > 0)
                    {
                        AudioManager.PlayUISound(UISound.RewardSwipe);
                            
                        LeanTween.alphaCanvas(currItem.GetComponent<CanvasGroup>(), 0.1f, 0.4f);
                        idx--;
                        ShowItem(idx);
                        currItem = achievementUIItems[idx];
                        
                        LeanTween.alphaCanvas(currItem.GetComponent<CanvasGroup>(), 1f, 0.4f);
                    }
                    else if (RightPressed() && idx < achievementUIItems.Count - 1)
                    {
                        AudioManager.PlayUISound(UISound.RewardSwipe);

                        LeanTween.alphaCanvas(currItem.GetComponent<CanvasGroup>(), 0.1f, 0.4f);
                        idx++;
                        ShowItem(idx);
                        currItem = achievementUIItems[idx];
                
                        LeanTween.alphaCanvas(currItem.GetComponent<CanvasGroup>(), 1f, 0.4f);
                    }

                    // Confirm is checked every frame in browse mode, after any swipe handled in
                    // the same frame.
                    if (ConfirmPressed())
                    {
                        // The exit routine runs on LoopManager rather than on this component,
                        // which is hidden on the next line.
                        LoopManager.Instance.StartCoroutine(LoopManager.Instance.ExitToMainMenuRoutine(true));
                        UIManager.Instance.SetUIActive<AchievementsUpdateUI>(false);
                        yield break;
                    }

                    yield return null;
                }
            }

            // Dims the finished card, advances idx and slides the list to the next card.
            LeanTween.alphaCanvas(currItem.GetComponent<CanvasGroup>(), 0.1f, 0.4f);
            idx++;
            ShowItem(idx);
            yield return null;
        }
    }

    /// <summary>
    /// Slides the list in local space to initialPositionX + idx * offsetAmountPerUIItem; with 0 and
    /// -400, idx 2 moves it to -800 over 0.3 seconds.
    /// </summary>
    void ShowItem(int idx)
    {
        LeanTween.moveX(listParent.gameObject, initialPositionX + (idx * offsetAmountPerUIItem), 0.3f).setMoveLocal();
    }

    /// <summary>
    /// True on the frame any local player presses Interact or Start, or Return or Escape is pressed
    /// on the keyboard.
    /// </summary>
    bool ConfirmPressed()
    {
        foreach (PlayerCharacter pc in MultiplayerManager.instance.localPlayerCharacters)
            if (pc.rewiredPlayer.GetButtonDown("Interact") || pc.rewiredPlayer.GetButtonDown("Start"))
                return true;

        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape))
            return true;

        return false;
    }
    /// <summary>
    /// Left and right come only from the local players' input, with no keyboard keys.
    /// </summary>
    bool LeftPressed()
    {
        foreach (PlayerCharacter pc in MultiplayerManager.instance.localPlayerCharacters)
            if (pc.rewiredPlayer.GetButtonDown("NavigateLeft"))
                return true;

        return false;
    }
    bool RightPressed()
    {
        foreach (PlayerCharacter pc in MultiplayerManager.instance.localPlayerCharacters)
            if (pc.rewiredPlayer.GetButtonDown("NavigateRight"))
                return true;

        return false;
    }
}
