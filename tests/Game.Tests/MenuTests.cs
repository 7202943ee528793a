using System;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Start;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void Probe80()
        {
            TestGame.Boot();
            TestGame.Play("click Compendium", "wait 0.5");
            var c = UnityEngine.Object.FindObjectOfType<CompendiumUI>();
            Console.WriteLine("items " + c.listParent.childCount + " bullets " + c.bulletParent.childCount + " credits " + c.creditsButton.activeSelf);
            Console.WriteLine(Host.Screen().Substring(0, 800));
            TestGame.Play("press 0 NavigateRight", "wait 0.5");
            Console.WriteLine("x " + c.listParent.localPosition);
            foreach (var a in AchievementsManager.Instance.achievements) { a.unlocked = true; AchievementsManager.Instance.SetValueAchievement(a.id, a.maxValue); }
            Console.WriteLine("all " + AchievementsManager.Instance.HasCompletedAll);
            TestGame.Play("click Close", "wait 0.5", "click Compendium", "wait 0.5", "click CreditsButton", "wait 1");
            Console.WriteLine("viewed " + PlayerPrefs.GetInt("ViewedGameCredits") );
            Console.WriteLine(Host.Screen());
            var cr = UnityEngine.Object.FindObjectOfType<CreditsUI>();
            Console.WriteLine("scroll " + cr.scrollable.localPosition);
            TestGame.Play("hold 0 Cancel 1.2", "wait 0.5");
            Console.WriteLine(Host.Screen());
        }
        [Fact]
        public void Probe83()
        {
            TestGame.Boot();
            TestGame.Play("click Settings", "wait 0.5");
            Console.WriteLine(Host.Screen());
            var s = UnityEngine.Object.FindObjectOfType<SettingsTabs>();
            TestGame.Play("press 0 CategoryRight", "wait 0.5");
            Console.WriteLine("controls " + s.controlsTab.activeSelf + " settings " + s.settingsTab.activeSelf + " sel " + UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject?.name);
            TestGame.Play("click Remap", "wait 0.5");
            Console.WriteLine(Host.Screen());
            TestGame.Play("press 0 CategoryLeft", "wait 0.5");
            Console.WriteLine("controls " + s.controlsTab.activeSelf + " settings " + s.settingsTab.activeSelf + " sel " + UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject?.name);
        }
        [Fact]
        public void Probe82()
        {
            TestGame.Boot();
            bool yes = false, no = false;
            var w = DialogWindow.Open("T", "Body", new System.Collections.Generic.List<DialogButton> { new DialogButton { text = "Yes", callback = () => yes = true }, new DialogButton { text = "No", defaultBackBtn = true, callback = () => no = true } });
            TestGame.Play("wait 0.5");
            Console.WriteLine(Host.Screen() + w.canvasGroup.alpha);
            TestGame.Play("press 0 Cancel", "wait 1");
            Console.WriteLine("yes " + yes + " no " + no + " alive " + (w != null));
        }
    }
}
