using UnityEngine;

/// <summary>
/// One shop order on its way: the item and its prefab, the delivery time and the countdown,
/// what was paid and which skin was picked; once delivered, where it appeared and the grab
/// object made for it.
/// </summary>
public class ShopPurchase
{
    public string itemID;
    public GameObject prefab;
    public float time;
    public float timer;
    public int pricePaid;
    public int skinIndex;
    public bool instantiated;
    public Vector3 instantiatePos;
    public GrabObject grabObject;
}
