using UnityEngine;
using Photon.Pun;
using HighlightingSystem;

/// <summary>
/// The dog pet. A player in reach highlights it and can pet it: the dog stops, turns to the
/// petter, is happy for the length of the petting and barks.
/// </summary>
public class Dog : Pet
{
    public bool outlineHighlight;
    public float happyTime = 3.5f;

    Highlighter highlighter;
    float happyTimer;

    protected override void Awake()
    {
        base.Awake();
        highlighter = GetComponent<Highlighter>();
    }

    protected override void Update()
    {
        if (outlineHighlight && highlighter)
        {
            highlighter.Hover(GameValues.Instance.highlightColorGrabobject);
        }

        if (happyTimer > 0)
        {
            happyTimer -= Time.deltaTime;
            if (happyTimer <= 0)
            {
                if (animator) animator.SetBool("isHappy", false);
                if (agent && agent.enabled) agent.isStopped = false;
            }
            return;
        }

        base.Update();
    }

    [PunRPC]
    public void WhosTheGoodBoy(Vector3 petterPosition)
    {
        if (agent && agent.enabled) agent.isStopped = true;

        Vector3 look = petterPosition - transform.position;
        look.y = 0;
        if (look != Vector3.zero) transform.rotation = Quaternion.LookRotation(look);

        happyTimer = happyTime;
        if (animator) animator.SetBool("isHappy", true);

        DogBarkTrigger bark = GetComponentInChildren<DogBarkTrigger>();
        if (bark) bark.Bark();
    }
}
