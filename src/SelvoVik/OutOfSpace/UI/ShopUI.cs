using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelvoVik.OutOfSpace.UI
{
    /// <summary>
    /// The shop screen. Its tabs are the shop categories of the unlocked catalogue; the item list
    /// holds one ItemButton per entry of the current tab, and the current item's name, price and
    /// description are shown in the detail labels. The panel at the top shows who is shopping.
    /// </summary>
    public class ShopUI : MonoBehaviour
    {
        public Color[] playerColors;
        public Sprite[] headIcons;

        public Image playerColorImage;
        public Image playerHeadImage;
        public TextMeshProUGUI playerNameText;

        public TextMeshProUGUI tabText;
        public Transform itemList;
        public TextMeshProUGUI itemNameText;
        public TextMeshProUGUI itemCostText;
        public TextMeshProUGUI itemDescriptionText;

        List<ShopCategoryType> tabs = new List<ShopCategoryType>();
        int currentTab;
        List<ItemButton> items = new List<ItemButton>();
        int currentItem;

        public void SetPlayerUI(Color color, Sprite head, string nickname)
        {
            playerColorImage.color = color;
            playerHeadImage.sprite = head;
            playerNameText.text = nickname;
        }

        /// <summary>
        /// One tab per category that has an item for sale, in catalogue order; starts on the first.
        /// </summary>
        public void LoadTabList()
        {
            tabs.Clear();
            foreach (var data in AvailableItems())
            {
                if (!tabs.Contains(data.ShopCategory))
                {
                    tabs.Add(data.ShopCategory);
                }
            }
            currentTab = 0;
            ShowCurrentTab();
        }

        /// <summary>
        /// Rebuilds the item list of the current tab and returns the selected item (null when the
        /// tab is empty). resetSelection starts on the first item; otherwise the selection keeps
        /// its place.
        /// </summary>
        public ItemButton LoadItemList(bool resetSelection)
        {
            foreach (var button in items)
            {
                Destroy(button.gameObject);
            }
            items.Clear();

            if (tabs.Count > 0)
            {
                foreach (var data in AvailableItems())
                {
                    if (data.ShopCategory != tabs[currentTab]) continue;

                    var go = new GameObject("ItemButton_" + data.ItemID);
                    go.transform.SetParent(itemList, false);
                    var button = go.AddComponent<ItemButton>();
                    button.Setup(data);
                    items.Add(button);
                }
            }

            if (resetSelection || currentItem >= items.Count)
            {
                currentItem = 0;
            }

            ShowCurrentItem();
            return CurrentItem();
        }

        /// <summary>
        /// Takes the sold-out current item off the list and returns the item that takes its place.
        /// When the tab runs empty the tabs are rebuilt.
        /// </summary>
        public ItemButton RemoveCurrentItem()
        {
            if (items.Count > 0)
            {
                Destroy(items[currentItem].gameObject);
                items.RemoveAt(currentItem);
            }

            if (items.Count == 0)
            {
                LoadTabList();
                return LoadItemList(true);
            }

            if (currentItem >= items.Count)
            {
                currentItem = items.Count - 1;
            }
            ShowCurrentItem();
            return CurrentItem();
        }

        public ItemButton NextTab()
        {
            return ChangeTab(1);
        }

        public ItemButton PreviousTab()
        {
            return ChangeTab(-1);
        }

        public ItemButton NextItem()
        {
            return ChangeItem(1);
        }

        public ItemButton PreviousItem()
        {
            return ChangeItem(-1);
        }

        public void ShowCurrentItem()
        {
            var button = CurrentItem();
            if (button == null)
            {
                itemNameText.text = string.Empty;
                itemCostText.text = string.Empty;
                itemDescriptionText.text = string.Empty;
                return;
            }

            itemNameText.text = Localization.Instance.Get(button.ItemID);
            // The preview's skin: the catalogue prefab's texture index among its materials.
            var skins = button.ItemData.Item.GetComponentInChildren<RandomMaterial>();
            var constructable = button.ItemData.Item.GetComponent<Constructable>();
            if (skins && constructable && skins.materials.Count > 1)
            {
                itemNameText.text += "  skin " + (constructable.textureIndex + 1) + "/" + skins.materials.Count;
            }
            itemCostText.text = "$ " + button.Cost;
            itemDescriptionText.text = Localization.Instance.Get(button.ItemID + "-Description");
        }

        ItemButton ChangeTab(int step)
        {
            if (tabs.Count > 0)
            {
                currentTab = (currentTab + step + tabs.Count) % tabs.Count;
                ShowCurrentTab();
            }
            return LoadItemList(true);
        }

        void ShowCurrentTab()
        {
            tabText.text = tabs.Count > 0 ? Localization.Instance.Get("ShopCategoryType-" + tabs[currentTab]) : string.Empty;
        }

        ItemButton ChangeItem(int step)
        {
            if (items.Count > 0)
            {
                currentItem = (currentItem + step + items.Count) % items.Count;
            }
            ShowCurrentItem();
            return CurrentItem();
        }

        ItemButton CurrentItem()
        {
            return items.Count > 0 ? items[currentItem] : null;
        }

        /// <summary>
        /// The unlocked entries still in the catalogue (the solo dog is taken out of it) and not
        /// sold out.
        /// </summary>
        List<ConstructableShopData> AvailableItems()
        {
            var shop = ShopManager.Instance;
            return shop.UnlockedShopData.FindAll(data =>
                shop.shopData.Contains(data) &&
                !(data.Limit > 0 && shop.purchasesHistory.ContainsKey(data) && shop.purchasesHistory[data] >= data.Limit));
        }
    }
}
