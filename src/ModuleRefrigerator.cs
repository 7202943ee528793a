using System.Collections.Generic;
using Photon.Pun;

/// <summary>
/// Keeps up to maxItems items. A user opens the HUD, browses the stored items with the recipe
/// navigation and takes the selected one by activating.
/// </summary>
public class ModuleRefrigerator : StorageModule
{
    public List<GrabObject> storedItems { get { return items; } }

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
