/*
 * Scrolls the credits over a fixed time while gameplay music plays. When the time runs out or
 * Cancel is held, it returns to the main menu and its music.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditsUI : MonoBehaviour
{
    public Transform scrollable;
    float time = 100;

    private void OnEnable()
    {
        // Pauses any tween still on the text before it is reset and scrolled again.
        LeanTween.pause(scrollable.gameObject);
        scrollable.localPosition = new Vector3(-250, -318, 0);
        // Scrolls from y -318 to 1950 over time seconds, and Close is scheduled for the same
        // moment.
        LeanTween.move(scrollable.gameObject, new Vector3(-250, 1950, 0), time).setMoveLocal();
        AudioManager.StopMusic();
        Invoke("PlayMusic", 0.1f);
        Invoke("Close", time);
    }

    void Update()
    {

        // Keeps the main menu hidden for as long as the credits run.
        if (MainMenu.Instance.gameObject.activeSelf)
        {
            MainMenu.Instance.gameObject.SetActive(false);
        }

        if (CloseHeld())
        {
            Close();
        }
    }

    bool CloseHeld()
    {

        foreach (Rewired.Player player in Rewired.ReInput.players.AllPlayers)
        {
            // True once Cancel has been held for 1 second.
            if (player.GetButtonTimedPress("Cancel", 1))
            {
                AudioManager.PlayUISound(UISound.Return);
                return true;
            }
        }

        return false;
    }

    void PlayMusic()
    {
        AudioManager.StopLoop(-1);
        AudioManager.ChangeSnapshot(AudioSnapshot.Gameplay);
        AudioManager.StartMusic("event:/01_Music/Gameplay");
        AudioManager.SetMusicParameter("Exterior", 0);
        AudioManager.SetMusicParameter("Progression", 5);
        AudioManager.SetMusicParameter("Tension Level", 1);
    }

    void Close()
    {
        // Cancels the scheduled Close, so an early exit does not run it a second time later.
        CancelInvoke("Close");
        AudioManager.ChangeSnapshot(AudioSnapshot.MainMenu);
        AudioManager.StartMusic("event:/01_Music/Main Menu");
        MainMenu.Instance.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
}
