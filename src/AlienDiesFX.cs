using UnityEngine;

/// <summary>
/// Death effect of a pest. StartAnimation is called just before the pest is destroyed, so the
/// effect is spawned on its own at the pest's position and removed after its lifetime.
/// </summary>
public class AlienDiesFX : MonoBehaviour
{
    public GameObject effectPrefab;
    public float effectLifetime = 2f;

    public void StartAnimation()
    {
        if (effectPrefab)
        {
            GameObject fx = Instantiate(effectPrefab, transform.position, Quaternion.identity);
            Destroy(fx, effectLifetime);
        }
    }
}
