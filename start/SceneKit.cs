using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// Small helpers the scene builders use to lay out what a scene file would hold.
    /// </summary>
    public static class SceneKit
    {
        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent);
            go.SetActive(active);
            return go;
        }

        /// <summary>An inactive object with one component, set up before it wakes.</summary>
        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Obj(name, parent, false).AddComponent<T>();
        }

        /// <summary>Each scene holds an AchievementsManager (inactive here): as the scene starts it
        /// reads the saved awards and sends this player's award mask.</summary>
        public static GameObject AddAchievements(Transform parent)
        {
            var go = Obj("AchievementsManager", parent, false);
            go.AddComponent<PhotonView>();
            go.AddComponent<AchievementsManager>();
            return go;
        }

        public static TextMeshProUGUI Label(string name, Transform parent, string text = "")
        {
            var label = Obj(name, parent).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /// <summary>A label that shows the localised text of the key the game sends it.</summary>
        public static TextMeshProUGUI Localized(string name, Transform parent)
        {
            var label = Label(name, parent);
            label.gameObject.AddComponent<LocalizedText>();
            return label;
        }

        /// <summary>A button whose label is on the button itself, over a background image.</summary>
        public static Button Btn(string name, Transform parent, UnityAction onClick = null, string text = null)
        {
            var go = Obj(name, parent, false);
            var label = go.AddComponent<TextMeshProUGUI>();
            label.text = text ?? name;
            go.AddComponent<LocalizedText>();
            var button = go.AddComponent<Button>();
            if (onClick != null)
                button.onClick.AddListener(onClick);
            Img("BG", go.transform);
            go.SetActive(true);
            return button;
        }

        public static Image Img(string name, Transform parent, bool active = true)
        {
            return Obj(name, parent, active).AddComponent<Image>();
        }
    }
}
