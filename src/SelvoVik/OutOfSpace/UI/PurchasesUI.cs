using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SelvoVik.OutOfSpace.UI
{
    /// <summary>
    /// The list of orders on their way: one line per purchase under this screen, with the item's
    /// name and the seconds left until delivery; "Delivered" once the countdown is over.
    /// </summary>
    public class PurchasesUI : MonoBehaviour
    {
        List<ShopPurchase> purchases = new List<ShopPurchase>();
        List<TextMeshProUGUI> lines = new List<TextMeshProUGUI>();

        public void AddUIItem(ShopPurchase purchase, ShopCategoryType category)
        {
            var go = new GameObject("Purchase_" + category + "_" + purchase.itemID);
            go.transform.SetParent(transform, false);
            var line = go.AddComponent<TextMeshProUGUI>();

            purchases.Add(purchase);
            lines.Add(line);
            UpdateUIItem(purchase, 1f);
        }

        /// <summary>
        /// progress runs from 1 (just ordered) down to 0 (delivered).
        /// </summary>
        public void UpdateUIItem(ShopPurchase purchase, float progress)
        {
            int index = purchases.IndexOf(purchase);
            if (index < 0) return;

            string name = Localization.Instance.Get(purchase.itemID);
            if (progress > 0)
            {
                lines[index].text = name + "  " + Mathf.CeilToInt(progress * purchase.time) + "s";
            }
            else
            {
                lines[index].text = name + "  Delivered";
            }
        }

        /// <summary>
        /// A purchase that has no line (already removed, or null) is ignored.
        /// </summary>
        public void RemoveUIItem(ShopPurchase purchase)
        {
            int index = purchases.IndexOf(purchase);
            if (index < 0) return;

            Destroy(lines[index].gameObject);
            purchases.RemoveAt(index);
            lines.RemoveAt(index);
        }
    }
}
