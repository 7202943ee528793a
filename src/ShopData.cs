using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset listing everything the shop sells (Resources "ShopData").
/// </summary>
public class ShopData : ScriptableObject
{
    public List<ConstructableShopData> Items = new List<ConstructableShopData>();
}
