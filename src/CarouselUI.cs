/*
 * Cycles through a list of strings, showing the current one and calling OnChangeCallback after
 * each change made by the arrows or by SetValue.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// A left/right value picker (the lobby's ship size).
/// </summary>
public class CarouselUI : MonoBehaviour
{
    public delegate void ChangeCallback();

    public TextMeshProUGUI valueText;
    public List<string> values = new List<string>();
    public ChangeCallback OnChangeCallback;

    private int index;

    public void Initialize(string initial, List<string> values)
    {
        this.values = values;
        // An unknown initial value (IndexOf gives -1) selects the first entry.
        index = Mathf.Max(0, values.IndexOf(initial));
        Show();
    }

    public void SetValue(string value)
    {
        int i = values.IndexOf(value);
        // An unknown or unchanged value does nothing and fires no callback.
        if (i < 0 || i == index)
            return;

        index = i;
        Changed();
    }

    public string GetCurrentValue()
    {
        return values[index];
    }

    public void InputLeft()
    {
        // Adding Count keeps the result non-negative: with 3 values, index 0 wraps to 2.
        index = (index - 1 + values.Count) % values.Count;
        Changed();
    }

    public void InputRight()
    {
        index = (index + 1) % values.Count;
        Changed();
    }

    private void Changed()
    {
        Show();
        if (OnChangeCallback != null)
            OnChangeCallback();
    }

    private void Show()
    {
        if (valueText)
            valueText.text = values[index];
    }
}
