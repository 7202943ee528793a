/// <summary>
/// The shop tabs group entries by these, and each tab label is localised under its name.
/// </summary>
public enum ShopCategoryType
{
    Workstation,
    Furniture
}
