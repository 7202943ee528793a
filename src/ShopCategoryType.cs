/// <summary>
/// Shop tab an item is sorted under.
/// </summary>
public enum ShopCategoryType
{
    Workstation,
    Furniture
}
