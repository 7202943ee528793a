/*
 * Creates modal dialog windows from a resource prefab, with a row of buttons described by
 * DialogButton entries. Open builds and fades in the window and wires each button to close it and
 * run its callback. It also chains the buttons for left-right navigation and selects the first
 * one, remembering what was selected before. Layout groups are held off for the first frame and
 * rebuilt by ActivateButtons. Cancel input runs the back button's callback, and Close restores the
 * earlier selection, locks the buttons and fades the window out before destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems.EventSystem;

/// <summary>
/// One dialog button: its label, an optional callback and whether Cancel triggers it; Open fills in
/// button.
/// </summary>
public class DialogButton
{
    public string text;
    public Button button;
    public UnityAction callback;
    public bool defaultBackBtn;
}

public class DialogWindow : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI text;

    public Transform buttonParent;
    public GameObject buttonPrefab;
    public CanvasGroup canvasGroup;

    GameObject lastSelectedUIObject;

    private List<DialogButton> buttons;

    public bool doNotAllowCancel;

    public static DialogWindow Open(string title, string text, List<DialogButton> dialogButtons)
    {
        DialogWindow window = Instantiate(Resources.Load<GameObject>("UI/DialogWindow")).GetComponent<DialogWindow>();
        // The window survives scene loads until Close destroys it.
        DontDestroyOnLoad(window.gameObject);

        window.canvasGroup.alpha = 0;
        LeanTween.alphaCanvas(window.canvasGroup, 1, 0.3f);
        window.title.text = title;
        window.text.text = text;

        window.buttons = dialogButtons;
        foreach (DialogButton button in window.buttons)
        {
            Button b = Instantiate(window.buttonPrefab, window.buttonParent).GetComponent<Button>();
            // Close is added first, so on each click it runs before the caller's callback.
            b.onClick.AddListener(window.Close);
            if (button.callback != null)
            {
                b.onClick.AddListener(button.callback);
            }
            b.GetComponentInChildren<TextMeshProUGUI>().text = button.text;
            button.button = b;
        }

        int i = 0;
        foreach (DialogButton button in window.buttons)
        {
            var navigation = button.button.navigation;
            navigation.mode = Navigation.Mode.Explicit;
            // Navigation is a chain with no wrap-around: the first button has no left target and
            // the last has no right target.
            if (i > 0)
            {
                navigation.selectOnLeft = window.buttons[i - 1].button;
            }
            if (i < window.buttons.Count - 1)
            {
                navigation.selectOnRight = window.buttons[i + 1].button;
            }
            button.button.navigation = navigation;

            i++;
        }

        if (window.buttons.Count > 0)
        {
            // Saved so Close can give selection back to whatever had focus before the dialog
            // opened.
            window.lastSelectedUIObject = EventSystem.current.currentSelectedGameObject;
            window.buttons[0].button.Select();
            // OnSelect is also called directly so the first button shows its selected state right
            // away.
            window.buttons[0].button.OnSelect(null);
        }

        foreach (var layoutGroup in window.GetComponentsInChildren<LayoutGroup>())
        {
            layoutGroup.enabled = false;
        }

        window.StartCoroutine(window.ActivateButtons());

        return window;
    }

    public IEnumerator ActivateButtons()
    {
        // Yielding a plain value waits one frame before the layout groups are switched back on and
        // rebuilt.
        yield return 1;
        foreach (var layoutGroup in GetComponentsInChildren<LayoutGroup>(true))
        {
            layoutGroup.enabled = true;
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.GetComponent<RectTransform>());
        }
    }

    public void Update()
    {
        if (CancelPressed())
        {
            // Find takes the first button marked as the default back button; its callback runs
            // before Close, the reverse of a click.
            DialogButton backBtn = buttons.Find((obj) => obj.defaultBackBtn);
            if (backBtn != null && backBtn.callback != null)
            {
                backBtn.callback();
            }
            Close();
        }
    }

    bool CancelPressed()
    {
        if (doNotAllowCancel)
        {
            return false;
        }
        if (Rewired.ReInput.players != null)
        {
            foreach (Rewired.Player player in Rewired.ReInput.players.Players)
            {
                if (player.GetButtonDown("Cancel"))
                {
                    AudioManager.PlayUISound(UISound.Return);
                    return true;
                }
            }
        }
        return false;
    }

    public void Close()
    {
        // Blocks further Cancel handling while the window fades out.
        doNotAllowCancel = true;
        if (lastSelectedUIObject != null)
        {
            EventSystem.current.SetSelectedGameObject(lastSelectedUIObject);
        }
        foreach (DialogButton button in buttons)
        {
            button.button.interactable = false;
        }
        LeanTween.alphaCanvas(canvasGroup, 0, 0.3f).setOnComplete(() =>
        {
            // Destroys the window half a second after the 0.3 second fade ends.
            Destroy(gameObject, 0.5f);
        });
    }
}
