using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Keeps a selected control for pad navigation: when nothing is selected, the default button
/// is selected again.
/// </summary>
public class InitializeInputSettings : MonoBehaviour
{
    public Selectable defaultButton;

    private void Update()
    {
        if (defaultButton && EventSystem.current && EventSystem.current.currentSelectedGameObject == null && defaultButton.gameObject.activeInHierarchy)
        {
            defaultButton.Select();
        }
    }
}
