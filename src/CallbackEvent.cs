using System;
using UnityEngine;

/// <summary>
/// Timing of an effect: time seconds after the effect appears, callbackAction runs once with
/// callbackObject.
/// </summary>
public class CallbackEvent : MonoBehaviour
{
    public float time = 1f;
    public Action<object> callbackAction;
    public object callbackObject;

    float elapsed;
    bool done;

    void Update()
    {
        if (done) return;
        elapsed += Time.deltaTime;
        if (elapsed >= time)
        {
            done = true;
            if (callbackAction != null) callbackAction(callbackObject);
        }
    }
}
