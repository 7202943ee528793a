using UnityEngine;

namespace SelvoVik.OutOfSpace.UI
{
    /// <summary>
    /// The pause screen: Start, Cancel or Escape resumes the match.
    /// </summary>
    public class PauseUI : MonoBehaviour
    {
        private bool justOpened;

        private void OnEnable()
        {
            // The press that opened the screen must not close it in the same frame.
            justOpened = true;
        }

        private void Update()
        {
            if (justOpened)
            {
                justOpened = false;
                return;
            }

            foreach (Rewired.Player player in Rewired.ReInput.players.AllPlayers)
            {
                if (player.GetButtonDown("Start") || player.GetButtonDown("Cancel"))
                {
                    Resume();
                    return;
                }
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Resume();
            }
        }

        public void Resume()
        {
            LoopManager.Instance.PauseGame(false);
            gameObject.SetActive(false);
        }
    }
}
