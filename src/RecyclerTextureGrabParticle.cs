/*
 * Copies the main texture from the first MeshRenderer under storeTransform onto the particle
 * renderer's shared material on the first Update after Start, so the particle pieces look like the
 * stored object.
 */
using UnityEngine;

public class RecyclerTextureGrabParticle : MonoBehaviour
{
    public Transform storeTransform;
    ParticleSystemRenderer particleSystemPieces;
    public bool activated;

    void Start()
    {
        activated = true;
        particleSystemPieces = GetComponent<ParticleSystemRenderer>();
    }

    void Update()
    {
        if (activated)
        {
            ChangeMaterial();
        }
    }

    public void ChangeMaterial()
    {
        // activated is cleared whether or not a copy took place; setting it true again repeats the
        // copy on the next frame.
        if (storeTransform.GetComponentInChildren<MeshRenderer>() && particleSystemPieces.sharedMaterial.HasProperty("_MainTex")
            && storeTransform.GetComponentInChildren<MeshRenderer>().sharedMaterial.HasProperty("_MainTex"))
        {
            particleSystemPieces.sharedMaterial.mainTexture = storeTransform.GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture;
        }
        activated = false;
    }
}
