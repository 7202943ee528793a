/*
 * Holds one serializable shop entry: a prefab with its cost, time, categories, purchase limit and
 * award gate. It answers whether the entry is unlocked by asking the achievements manager, and it
 * builds an ID string from whichever component the prefab carries.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[System.Serializable]
public class ConstructableShopData
{
    /// <summary>
    /// The info box is driven by CheckColor, so it shows only after ItemColor has been set to red.
    /// </summary>
    [SerializeField, ObjectFromFolderPopup("", "prefab", false), InfoBox("Duplicated!", "CheckColor")] GameObject item;
    [SerializeField] int cost;
    [SerializeField] float time;
    [SerializeField] ShopCategoryType shopCategory;
    public SaleCategoryType saleCategory;
    [SerializeField] int limit;
    public AwardType awardRequisite;
    Color itemColor;

    public GameObject Item { get => item; set => item = value; }
    public int Cost { get => cost; set => cost = value; }
    public float Time { get => time; set => time = value; }
    /// <summary>
    /// Write-only; the value is read solely by CheckColor.
    /// </summary>
    public Color ItemColor { set => itemColor = value; }
    public ShopCategoryType ShopCategory => shopCategory;
    public int Limit => limit;
    /// <summary>
    /// An entry with no award requisite is always unlocked; otherwise the achievements manager
    /// decides.
    /// </summary>
    public bool IsUnlocked => awardRequisite == AwardType.None || Singleton<AchievementsManager>.Instance.ShopUnlock(awardRequisite);

    string _itemID;
    public string ItemID
    {
        get
        {
            // The ID is built on first read and cached. Components are checked in the order
            // RandomObject, GrabObject, Constructable, so a prefab carrying several of them gets
            // the first match.
            if (string.IsNullOrEmpty(_itemID))
            {
                if (item.GetComponent<RandomObject>() != null)
                    _itemID = "Object-Box-Christmas";
                else if (item.GetComponent<GrabObject>() != null)
                    _itemID = "Object-" + item.GetComponent<GrabObject>().ObjectId;
                else
                    _itemID = "Furniture-" + item.GetComponent<Constructable>().ObjectId;
            }
            return _itemID;
        }
    }

    bool CheckColor()
    {
        return itemColor == Color.red;
    }
}
