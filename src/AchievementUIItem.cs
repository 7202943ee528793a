/*
 * Displays one card for an achievement and one of its awards. Initialize fills the title,
 * description, icons and award texts from Resources paths and localization keys, hides the award
 * frame and locked image, and shows a progress bar only for multi-step achievements. The bar has
 * two update paths. UpdateProgressionBarInstant sets the fill at once. UpdateProgressionBar only
 * sets a target that Update eases the fill toward each frame, which lets AchievementsUpdateUI
 * animate counts smoothly.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementUIItem : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;
    
    public Image icon;

    public GameObject progressionGO;
    public TextMeshProUGUI progressionLabel;
    public Image progressionBar;
    
    public Image award;

    public GameObject lockedImage;

    public GameObject awardFrame;
    public TextMeshProUGUI awardTitle;
    public TextMeshProUGUI awardDescription;
    public Image awardFrameImage;

    public CanvasGroup canvasGroup;

    public Achievement achievement;

    /// <summary>
    /// Fill level the bar eases toward in Update; both progression methods set it.
    /// </summary>
    float targetFillAmount;

    /// <summary>
    /// awardIndex selects one entry of achievement.awards and must be within its range; showCurr
    /// false shows lastValue instead of currValue, the starting point the update screen animates
    /// from.
    /// </summary>
    public void Initialize(Achievement achievement, int awardIndex, bool showCurr = true)
    {
        lockedImage.SetActive(false);

        this.achievement = achievement;

        // Cached here so callers such as AchievementsUpdateUI can set alpha right after
        // Initialize, so the prefab needs a CanvasGroup.
        canvasGroup = GetComponent<CanvasGroup>();

        title.text = achievement.title;
        description.text = achievement.description;
        // Sprite is loaded by a Resources path built from the id; a missing asset leaves the
        // sprite null.
        icon.sprite = Resources.Load<Sprite>("Achievements/Achieved/Achievement-" + achievement.id);

        awardFrame.SetActive(false);

        AwardType awardType = achievement.awards[awardIndex];

        award.sprite = Resources.Load<Sprite>("Interface/Icon-" + GetAwardSpriteName(awardType));
        awardFrameImage.sprite = award.sprite;

        // Localization keys use the enum's name, for example AwardType-HeadFox and
        // AwardType-HeadFox-Description.
        awardTitle.text = Localization.Instance.Get("AwardType-" + awardType);
        awardDescription.text = Localization.Instance.Get("AwardType-" + awardType + "-Description");

        // Achievements with maxValue 1 or less are single-step, so no progress bar is shown.
        if (achievement.maxValue <= 1)
        {
            progressionGO.SetActive(false);
        }
        else
        {
            progressionBar.fillAmount = 0;

            UpdateProgressionBarInstant(showCurr ? achievement.currValue : achievement.lastValue);
        }
    }

    /// <summary>
    /// Used during animation: sets label and target but not the fill, which Update then eases
    /// toward. The float is rounded for the label, so 7.6 of 10 reads 8/10 with a target of 0.76.
    /// </summary>
    public void UpdateProgressionBar(float value)
    {
        progressionGO.SetActive(true);
        progressionLabel.text = Mathf.RoundToInt(value) + "/" + achievement.maxValue;

        targetFillAmount = value / achievement.maxValue;
    }

    /// <summary>
    /// Sets the fill directly with no easing; the float cast avoids integer division, so 3 of 10
    /// gives 0.3 rather than 0.
    /// </summary>
    public void UpdateProgressionBarInstant(int value)
    {
        progressionGO.SetActive(true);
        progressionLabel.text = value + "/" + achievement.maxValue;

        targetFillAmount = (float)value / achievement.maxValue;
        progressionBar.fillAmount = targetFillAmount;
    }

    void Update()
    {
        // Each frame closes a fraction deltaTime*3 of the remaining gap; at 60 frames per second
        // that is 5% per frame, so the fill approaches the target gradually.
        progressionBar.fillAmount = Mathf.Lerp(progressionBar.fillAmount, targetFillAmount, Time.deltaTime * 3);
    }

    /// <summary>
    /// Maps an award to the sprite name Initialize appends to Interface/Icon-; for example HeadFox
    /// gives Interface/Icon-Reward-FoxHead.
    /// </summary>
    string GetAwardSpriteName(AwardType a)
    {
        switch (a)
        {
            case AwardType.FurnitureBed:
                return ("Furniture-Bed");
            case AwardType.FurnitureBed2:
                return ("Furniture-Bed2");
            case AwardType.FurnitureBed3:
                return ("Furniture-Bed3");
            case AwardType.FurnitureBookshelf:
                return ("Furniture-Bookshelf");
            case AwardType.FurnitureDog:
                return ("Furniture-Dog");
            case AwardType.FurnitureKitchenTable:
                return ("Furniture-KitchenTable");
            case AwardType.FurnitureLamp:
                return ("Furniture-Lamp");
            case AwardType.FurnitureMixer:
                return ("Furniture-Mixer");
            case AwardType.FurniturePlant:
                return ("Furniture-Plant");
            case AwardType.FurniturePlant2:
                return ("Furniture-Plant2");
            case AwardType.FurniturePortraits:
                return ("Furniture-Portraits");
            case AwardType.FurnitureRefrigerator:
                return ("Furniture-Refrigerator");
            case AwardType.FurnitureRobotics:
                return ("Furniture-Robotics");
            case AwardType.FurnitureRug2:
                return ("Furniture-Rug2");
            case AwardType.FurnitureRug3:
                return ("Furniture-Rug3");
            case AwardType.FurnitureSink:
                return ("Furniture-Sink");
            case AwardType.FurnitureCouch2:
                return ("Furniture-Couch2");
            case AwardType.FurnitureCouch3:
                return ("Furniture-Couch3");
            case AwardType.FurnitureCouch4:
                return ("Furniture-Couch4");
            case AwardType.FurnitureTV:
                return ("Furniture-TV");
            case AwardType.HeadAlien:
                return ("Reward-BucketHead");
            case AwardType.HeadFox:
                return ("Reward-FoxHead");
            case AwardType.HeadShark:
                return ("Reward-SharkHead");
            case AwardType.HeadSloth:
                return ("Reward-SlothHead");
            case AwardType.HeadSlug:
                return ("Reward-SlugHead");
            case AwardType.SizeLarge:
                return ("Reward-BigShip");
            case AwardType.SizeMedium:
                return ("Reward-MediumShip");
            case AwardType.SizeSmall:
                return ("Reward-SmallShip");
            case AwardType.WeeklyChallenge:
                return ("Reward-WeeklyChallenge");
            case AwardType.GoldenMacrowave:
                return ("Reward-GoldenMacrowave");
            case AwardType.GoldenBike:
                return ("Reward-GoldenBike");
            case AwardType.GoldenFridge:
                return ("Reward-GoldenFridge");
            case AwardType.GoldenMixer:
                return ("Reward-GoldenMixer");
            case AwardType.GoldenCleanerBot:
                return ("Reward-GoldenCleanerBot");
            case AwardType.FurnitureFloombaFood:
                return ("Furniture-FloombaFood");
            case AwardType.FurnitureFloombaWater:
                return ("Furniture-FloombaWater");
            case AwardType.BrownArmChair:
                return ("Furniture-Armchair2");
            case AwardType.AlienSwimmer:
                return ("AlienSwimmer");
            case AwardType.AlienBulky:
                return ("AlienBulky");
            case AwardType.AlienSpiky:
                return ("AlienSpiky");
            case AwardType.AlienSpitter:
                return ("AlienSpitter");
            case AwardType.AlienLeader:
                return ("AlienLeader");
            case AwardType.AlienSnoozer:
                return ("AlienSnoozer");
            // Any award type not listed here falls back to the Furniture-Couch icon.
            default:
                return ("Furniture-Couch");
        }
    }
}
