using UnityEngine;

namespace SelvoVik.OutOfSpace.UI
{
    /// <summary>
    /// Base of the victory and game over screens: a confirm, or the wait running out, hands on to
    /// the post-match achievements screen.
    /// </summary>
    public abstract class MatchEndUI : MonoBehaviour
    {
        public float showTime = 5f;

        private float timer;

        private void OnEnable()
        {
            timer = showTime;
        }

        private void Update()
        {
            timer -= Time.unscaledDeltaTime;

            bool confirmed = false;
            foreach (Rewired.Player player in Rewired.ReInput.players.AllPlayers)
            {
                confirmed |= player.GetButtonDown("Interact") || player.GetButtonDown("Start");
            }

            if (confirmed || timer <= 0)
            {
                gameObject.SetActive(false);
                UIManager.Instance.SetUIActive<AchievementsUpdateUI>(true);
            }
        }
    }
}
