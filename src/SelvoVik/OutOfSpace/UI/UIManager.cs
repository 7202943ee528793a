/*
 * Keeps a registry of UI panels found under this object and hides them all at startup. Other code
 * can then show, hide, query or fetch a panel by type. Each lookup type-tests the list in order,
 * so the first registered panel assignable to T wins.
 */
using System.Collections.Generic;
using UnityEngine;
using SelvoVik.OutOfSpace.UI;
using UnityEngine.UI;

namespace SelvoVik.OutOfSpace.UI
{
    public class UIManager : Singleton<UIManager>
    {
        private List<object> interfaces;

        private void Awake()
        {
            base.Awake();

            interfaces = new List<object>();

            // Passing true includes inactive children, so panels disabled in the scene are still
            // found.
            interfaces.Add(GetComponentInChildren<TutorialUI>(true));
            interfaces.Add(GetComponentInChildren<ShipUI>(true));
            interfaces.Add(GetComponentInChildren<InfoUI>(true));
            interfaces.Add(GetComponentInChildren<GameOverUI>(true));
            interfaces.Add(GetComponentInChildren<VictoryUI>(true));
            interfaces.Add(GetComponentInChildren<AchievementsUpdateUI>(true));
            interfaces.Add(GetComponentInChildren<DebugOverlayUI>(true));
            interfaces.Add(GetComponentInChildren<DifficultyOverlayUI>(true));
            interfaces.Add(GetComponentInChildren<ShopUI>(true));
            interfaces.Add(GetComponentInChildren<PurchasesUI>(true));
            interfaces.Add(GetComponentInChildren<CurrencyUI>(true));
            interfaces.Add(GetComponentInChildren<PauseUI>(true));
            interfaces.Add(GetComponentInChildren<TutorialLevel>(true));

            // Panels missing from this hierarchy come back null and are dropped here, so later
            // lookups and casts only see real components.
            interfaces.RemoveAll(obj => obj == null);

            foreach (var obj in interfaces)
            {
                if ((obj as MonoBehaviour).gameObject.activeSelf)
                {
                    (obj as MonoBehaviour).gameObject.SetActive(false);
                }
            }
        }

        public T SetUIActive<T>(bool show = true)
        {
            object obj = interfaces.Find(obj => obj is T);

            if (obj != null)
            {
                (obj as MonoBehaviour).gameObject.SetActive(show);

                return (T)obj;
            }

            // When no registered panel matches T, nothing is toggled and default(T) is returned,
            // which is null for reference types.
            return default(T);
        }

        public void ShowInfo(string id, bool force = false)
        {
            object obj = interfaces.Find(obj => obj is InfoUI);

            if (obj != null)
            {
                (obj as MonoBehaviour).gameObject.SetActive(true);

                (obj as InfoUI).Show(id, force);
            }
        }

        public bool IsUIActive<T>()
        {
            object obj = interfaces.Find(obj => obj is T);

            if (obj != null)
            {
                // activeInHierarchy is false whenever a parent is inactive, even if the panel's
                // own flag is on.
                return (obj as MonoBehaviour).gameObject.activeInHierarchy;
            }

            return false;
        }

        public T GetUI<T>()
        {
            // A cast of a failed Find gives null for class types rather than throwing.
            return (T)interfaces.Find(obj => obj is T);
        }
    }
}
