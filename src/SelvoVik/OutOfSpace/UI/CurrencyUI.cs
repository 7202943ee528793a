/*
 * Shows the player's credits from LoopManager every frame and spawns a floating label when the
 * total drops. Update compares against the value shown last frame. A drop creates a TextMeshPro
 * label at the credits text's anchored position. FxRoutine moves the label 40 units up over 3
 * seconds and fades it out during the last half second.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace SelvoVik.OutOfSpace.UI
{
    public class CurrencyUI : MonoBehaviour
    {
        public Text playerCredits;

        public TextMeshProUGUI labelFXPrefab;

        public Color positiveColor;

        public Color negativeColor;

        /// <summary>
        /// Starts at zero, so the first frame only records the real total and spawns nothing for
        /// positive credits.
        /// </summary>
        private int currentValue;

        private void Update()
        {
            // Only decreases spawn a label; for example, going from 150 to 120 shows "-30", while
            // increases just update the text.
            if (currentValue > Singleton<LoopManager>.Instance.Credits)
            {
                InstantiateLabelFx(Singleton<LoopManager>.Instance.Credits - currentValue);
            }
            currentValue = Singleton<LoopManager>.Instance.Credits;
            playerCredits.text = "$ " + currentValue;
        }

        private void InstantiateLabelFx(int value)
        {
            TextMeshProUGUI textMesh = Object.Instantiate(labelFXPrefab, Vector3.zero, Quaternion.identity, playerCredits.transform.parent);
            textMesh.rectTransform.anchoredPosition = playerCredits.rectTransform.anchoredPosition;
            textMesh.color = ((value > 0) ? positiveColor : negativeColor);
            // This section format gives "+30" for positive values, "-30" for negative ones and "0"
            // for zero.
            textMesh.text = value.ToString("+#;-#;0");
            StartCoroutine(FxRoutine(textMesh.GetComponent<TextMeshProUGUI>()));
            // Destroyed at 3 s even when the screen is hidden and the routine stops.
            Object.Destroy(textMesh.gameObject, 3f);
        }

        private IEnumerator FxRoutine(TextMeshProUGUI textMesh)
        {
            LeanTween.moveLocalY(textMesh.gameObject, 40f, 3f).setEaseOutElastic();
            // The fade starts at 2.5 seconds, so it ends together with the 3-second move.
            yield return new WaitForSeconds(2.5f);
            LeanTween.value(1f, 0f, 0.5f).setOnUpdate(delegate(float f)
            {
                textMesh.alpha = f;
            });
            yield return new WaitForSeconds(0.5f);
            Object.Destroy(textMesh.gameObject);
        }
    }
}
