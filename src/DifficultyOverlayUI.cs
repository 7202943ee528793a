using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Shows LoopManager's tension values every frame.
/// </summary>
public class DifficultyOverlayUI : MonoBehaviour
{
    public Text labelText;

    private void Update()
    {
        labelText.text = Singleton<LoopManager>.Instance.tension.ToString();
        labelText.text += "\n";
        Text text = labelText;
        string text2 = text.text;
        text.text = text2 + "real Tension: " + Singleton<LoopManager>.Instance.realTension + "\n";
        Text text3 = labelText;
        text2 = text3.text;
        text3.text = text2 + "Difficulty: " + Singleton<LoopManager>.Instance.difficultyAdjustment + "\n";
        Text text4 = labelText;
        text4.text = text4.text + "PushBack: " + Singleton<LoopManager>.Instance.pushBackForce;
        // The text is logged once for each press of P while Shift is held.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.P) && Input.GetKeyDown(KeyCode.P))
        {
            Debug.Log(labelText.text);
        }
    }
}
