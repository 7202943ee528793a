using System.Collections.Generic;
using Photon.Pun;

/// <summary>
/// Keeps up to maxItems items. A user opens the HUD, browses the stored items with the recipe
/// navigation and takes the selected one by activating.
/// </summary>
public class ModuleRefrigerator : Module
{
    public int maxItems = 4;
    public List<GrabObject> storedItems = new List<GrabObject>();

    public override bool canStoreItem { get { return storedItems.Count < maxItems && !IsDeconstructing && !isHologramMode; } }

    /// <summary>
    /// With no recipes listed the fridge takes any item.
    /// </summary>
    public override bool HasRecipe(GrabObject item)
    {
        return item != null && (recipes.Count == 0 || base.HasRecipe(item));
    }

    protected override void Update()
    {
        // Items eaten or destroyed while inside drop out of the list.
        if (storedItems.RemoveAll(i => i == null) > 0)
        {
            storedItem = storedItems.Count > 0 ? storedItems[storedItems.Count - 1] : null;
        }
        base.Update();
    }

    protected override void AddItem(GrabObject item)
    {
        if (!storedItems.Contains(item)) storedItems.Add(item);
        storedItem = item;
    }

    protected override void RemoveItem(GrabObject item)
    {
        storedItems.Remove(item);
        storedItem = storedItems.Count > 0 ? storedItems[storedItems.Count - 1] : null;
    }

    protected override List<GrabObject> GetStoredItems()
    {
        return new List<GrabObject>(storedItems);
    }

    protected override int HUDEntryCount()
    {
        return storedItems.Count;
    }

    /// <summary>
    /// Hands the item selected in the HUD to the activating character and closes the HUD.
    /// </summary>
    [PunRPC]
    public override void ActivateModule(int playerViewID)
    {
        if (!isShowingRecipeHUD) return;
        GrabObject item = recipeIndex >= 0 && recipeIndex < storedItems.Count ? storedItems[recipeIndex] : null;
        HideRecipeHUD(true);
        if (item != null)
        {
            PickItem(playerViewID, item.photonView.ViewID);
        }
    }

    [PunRPC]
    public void PickItem(int characterViewID, int itemViewID)
    {
        Character character = FindCharacter(characterViewID);
        GrabObject item = FindItem(itemViewID);
        if (character == null || item == null || !storedItems.Contains(item)) return;
        GiveItem(item, character);
    }
}
