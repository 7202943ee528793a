using UnityEngine;

/// <summary>
/// The lobby scenery's effects: the loading glow, the warp opening and closing, the jump.
/// </summary>
public class CharacterSelectionVFXManager : MonoBehaviour
{
    public GameObject loadingFX;
    public GameObject warpFX;
    public GameObject jumpFX;

    public void AnimateLoading(bool animate)
    {
        loadingFX.SetActive(animate);
    }

    public void OpenWarpStart()
    {
        warpFX.SetActive(true);
    }

    public void CloseWarpStart()
    {
        warpFX.SetActive(false);
    }

    public void JumpShipStart()
    {
        jumpFX.SetActive(true);
    }
}
