using TMPro;
using UnityEngine;

namespace SelvoVik.OutOfSpace.UI
{
    /// <summary>
    /// The info window: the localised name and description of an item or furniture id.
    /// </summary>
    public class InfoUI : MonoBehaviour
    {
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI descriptionText;

        private string currentId;

        public void Show(string id, bool force)
        {
            // The same id again closes the window unless it is forced open.
            if (!force && id == currentId && gameObject.activeSelf)
            {
                Close();
                return;
            }

            currentId = id;
            titleText.text = Localization.Instance.Get(id);
            descriptionText.text = Localization.Instance.Get(id + "-Description");
        }

        private void Update()
        {
            foreach (Rewired.Player player in Rewired.ReInput.players.AllPlayers)
            {
                if (player.GetButtonDown("Cancel"))
                {
                    Close();
                    return;
                }
            }
        }

        private void Close()
        {
            currentId = null;
            gameObject.SetActive(false);
        }
    }
}
