/// <summary>
/// Sale group of a shop entry; None when the entry is not on sale.
/// </summary>
public enum SaleCategoryType
{
    None
}
