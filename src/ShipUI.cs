/*
 * Shows the total and currently-on room counts from RoomManager, and pulses the on label whenever
 * the on count changes to a non-zero value.
 */
using TMPro;
using UnityEngine;

public class ShipUI : MonoBehaviour
{
    public TextMeshProUGUI labelOn, labelAll;
    private int lastCount;

    void Start()
    {
        labelAll.text = RoomManager.Instance.RoomCount.ToString("0");
    }
    void Update()
    {
        int count = RoomManager.Instance.RoomOnCount;

        if (count != 0
            && lastCount != count)
        {
            LeanTween.scale(labelOn.gameObject, Vector3.one * 1.1f, 0.5f).setEasePunch();
            lastCount = count;
        }

        labelOn.text = count.ToString("0");
    }
}
