using System.Collections.Generic;

/// <summary>
/// Open storage surface that keeps up to maxItems items.
/// </summary>
public class ModuleTable : Module
{
    public int maxItems = 4;
    public List<GrabObject> storedObjects = new List<GrabObject>();

    public override bool canStoreItem { get { return storedObjects.Count < maxItems && !IsDeconstructing && !isHologramMode; } }

    /// <summary>
    /// With no recipes listed the table takes any item.
    /// </summary>
    public override bool HasRecipe(GrabObject item)
    {
        return item != null && (recipes.Count == 0 || base.HasRecipe(item));
    }

    protected override void Update()
    {
        if (storedObjects.RemoveAll(i => i == null) > 0)
        {
            storedItem = storedObjects.Count > 0 ? storedObjects[storedObjects.Count - 1] : null;
        }
        base.Update();
    }

    protected override void AddItem(GrabObject item)
    {
        if (!storedObjects.Contains(item)) storedObjects.Add(item);
        storedItem = item;
    }

    protected override void RemoveItem(GrabObject item)
    {
        storedObjects.Remove(item);
        storedItem = storedObjects.Count > 0 ? storedObjects[storedObjects.Count - 1] : null;
    }

    protected override List<GrabObject> GetStoredItems()
    {
        return new List<GrabObject>(storedObjects);
    }
}
