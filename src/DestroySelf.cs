/*
 * Counts time up each frame and, once it reaches timer, deactivates or destroys its GameObject;
 * ResetTimer restarts the count.
 */
using UnityEngine;
public class DestroySelf : MonoBehaviour
{
    [SerializeField]
    private float timer;

    private float currentTimer;

    public bool deactivate;

    private void Start()
    {
        currentTimer = 0f;
    }

    private void Update()
    {
        if (currentTimer >= timer)
        {
            // After deactivation the count stays at or above timer, so reactivating without
            // ResetTimer hides the object again on its next Update.
            if (deactivate)
            {
                base.gameObject.SetActive(false);
            }
            else
            {
                Object.Destroy(base.gameObject);
            }
        }
        else
        {
            currentTimer += Time.deltaTime;
        }
    }

    public void ResetTimer()
    {
        currentTimer = 0f;
    }
}
