/// <summary>
/// Sale categories, with None as the only value.
/// </summary>
public enum SaleCategoryType
{
    None
}
