using TMPro;
using UnityEngine;

namespace SelvoVik.OutOfSpace.UI
{
    /// <summary>
    /// One entry of the shop's item list: the catalogue entry it sells, its price and its id.
    /// Its label shows the item's name and price.
    /// </summary>
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class ItemButton : MonoBehaviour
    {
        public int Cost;
        public ConstructableShopData ItemData;
        public string ItemID;

        public void Setup(ConstructableShopData data)
        {
            ItemData = data;
            Cost = data.Cost;
            ItemID = data.ItemID;
            GetComponent<TextMeshProUGUI>().text = Localization.Instance.Get(ItemID) + "  $ " + Cost;
        }
    }
}
