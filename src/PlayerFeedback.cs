using UnityEngine;

/// <summary>
/// Feedback effects shown on the player (debuff, hit and status particles). Reset stops them all,
/// as when the player faints.
/// </summary>
public class PlayerFeedback : MonoBehaviour
{
    public ParticleSystem[] effects = new ParticleSystem[0];

    public void Reset()
    {
        foreach (ParticleSystem effect in effects)
        {
            if (effect && effect.isPlaying) effect.Stop();
        }
    }
}
