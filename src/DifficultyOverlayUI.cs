/*
 * Shows LoopManager's tension values, difficulty adjustment and push-back force in a label every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;
public class DifficultyOverlayUI : MonoBehaviour
{
    public Text labelText;

    private void Update()
    {
        labelText.text = Singleton<LoopManager>.Instance.tension.ToString();
        labelText.text += "\n";
        labelText.text += "real Tension: " + Singleton<LoopManager>.Instance.realTension + "\n";
        labelText.text += "Difficulty: " + Singleton<LoopManager>.Instance.difficultyAdjustment + "\n";
        labelText.text += "PushBack: " + Singleton<LoopManager>.Instance.pushBackForce;
        // GetKeyDown is true only on the frame P goes down, so holding Shift+P logs the text once.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.P) && Input.GetKeyDown(KeyCode.P))
        {
            Debug.Log(labelText.text);
        }
    }
}
