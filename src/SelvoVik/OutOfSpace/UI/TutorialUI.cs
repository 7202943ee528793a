using System.Collections;
using UnityEngine;

namespace SelvoVik.OutOfSpace.UI
{
    /// <summary>
    /// The match intro: shown while the scene loads, hidden once the match has started.
    /// </summary>
    public class TutorialUI : MonoBehaviour
    {
        public float introTime = 2f;

        public IEnumerator StartGame()
        {
            yield return new WaitForSeconds(introTime);
            gameObject.SetActive(false);
        }
    }
}
