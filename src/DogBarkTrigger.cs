/*
 * Plays the alien dog bark sound twice, a quarter second apart, at this object's position.
 */
using System.Collections;
using UnityEngine;
public class DogBarkTrigger : MonoBehaviour
{
    public void Bark()
    {
        StartCoroutine(BarkTwice());
    }

    private IEnumerator BarkTwice()
    {
        PlayBarkSound();
        // If the GameObject is deactivated during the wait, the coroutine stops and the second
        // bark never plays.
        yield return new WaitForSeconds(0.25f);
        PlayBarkSound();
    }

    private void PlayBarkSound()
    {
        AudioManager.PlayOneShot("event:/06_Items/03_Minor_Items/05_Dog/dog_alien", transform.position);
    }
}
