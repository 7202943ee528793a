using System.Collections.Generic;

/// <summary>
/// A module that keeps up to maxItems items (the table and the refrigerator); with no recipes
/// listed it takes any item.
/// </summary>
public abstract class StorageModule : Module
{
    public int maxItems = 4;
    protected List<GrabObject> items = new List<GrabObject>();

    public override bool canStoreItem { get { return items.Count < maxItems && !IsDeconstructing && !isHologramMode; } }

    public override bool HasRecipe(GrabObject item)
    {
        return item != null && (recipes.Count == 0 || base.HasRecipe(item));
    }

    protected override void Update()
    {
        // Items eaten or destroyed while inside drop out of the list.
        if (items.RemoveAll(i => i == null) > 0)
        {
            storedItem = items.Count > 0 ? items[items.Count - 1] : null;
        }
        base.Update();
    }

    protected override void AddItem(GrabObject item)
    {
        if (!items.Contains(item)) items.Add(item);
        storedItem = item;
    }

    protected override void RemoveItem(GrabObject item)
    {
        items.Remove(item);
        storedItem = items.Count > 0 ? items[items.Count - 1] : null;
    }

    protected override List<GrabObject> GetStoredItems()
    {
        return new List<GrabObject>(items);
    }
}
