using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Speech balloon over a module, item or robot showing one id at a time ("Done", "NeedsWater",
/// "NoEnergy", "Dirty", "Object-Fruit", ...). HideAll is a debug switch that keeps every balloon
/// hidden.
/// </summary>
public class ModuleTooltipBalloon : MonoBehaviour
{
    public static bool HideAll;

    public GameObject canvas;
    public Text label;
    public bool isShowing;
    public string currentId;
    float showTimer;

    public void ShowBalloon(string id)
    {
        ShowBalloon(id, 0f);
    }

    /// <summary>
    /// duration above 0 hides the balloon after that many seconds; 0 keeps it until hidden.
    /// </summary>
    public void ShowBalloon(string id, float duration)
    {
        currentId = id;
        showTimer = duration;
        isShowing = !HideAll;
        if (canvas) canvas.SetActive(isShowing);
        if (label) label.text = id;
    }

    /// <summary>
    /// Hides the balloon if it shows this id; an empty id hides whatever it shows.
    /// </summary>
    public void HideBalloon(string id)
    {
        if (!string.IsNullOrEmpty(id) && id != currentId) return;
        isShowing = false;
        currentId = null;
        if (canvas) canvas.SetActive(false);
    }

    void Update()
    {
        if (isShowing && HideAll)
        {
            HideBalloon(string.Empty);
        }
        if (isShowing && showTimer > 0)
        {
            showTimer -= Time.deltaTime;
            if (showTimer <= 0) HideBalloon(currentId);
        }
    }
}
