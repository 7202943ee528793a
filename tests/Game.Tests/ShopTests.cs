/*
 * Each test boots a solo match, drives the shop with pad-0 presses through the host script, then
 * checks the host's screen text, LoopManager's credits and ShopManager's unlocked items and
 * purchase list. The credit checks expect a start of 200, with 40 for the first item, 30 for the
 * table and 60 for the bed. Deliveries are found as ConstructionBox objects whose constructable is
 * a named prefab copy.
 */
using System.Linq;
using Photon.Pun;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Boots a fresh solo match and returns the shop manager for that match.
        /// </summary>
        static ShopManager StartMatch()
        {
            TestGame.StartSoloMatch();
            return ShopManager.Instance;
        }

        static ConstructionBox DeliveredBox(string prefab)
        {
            // Unity names an instantiated copy prefab + "(Clone)"; FirstOrDefault gives null when
            // no such box has arrived.
            return Object.FindObjectsOfType<ConstructionBox>().FirstOrDefault(b => b.constructable && b.constructable.name == prefab + "(Clone)");
        }

        [Fact]
        public void J32_ShopOpensBrowsesTabsAndChangesSkin()
        {
            StartMatch();
            TestGame.Play("press 0 Shop", "wait 0.2", "press 0 NavigateRight", "wait 0.2");
            Assert.Contains("Tab: Appliances", Host.Screen());
            Assert.Contains("ItemName: Table", Host.Screen());

            TestGame.Play("press 0 CategoryRight", "wait 0.2");
            Assert.Contains("Tab: Furniture", Host.Screen());
            var bed = Resources.Load<GameObject>("Workstation_Bed").GetComponent<Constructable>();
            int skin = bed.textureIndex;
            TestGame.Play("press 0 UseItem", "wait 0.2");
            // UseItem steps the prefab's skin through three values, so 2 wraps to 0.
            Assert.Equal((skin + 1) % 3, bed.textureIndex);
            // The screen counts skins from 1, so textureIndex 0 reads "skin 1/3".
            Assert.Contains("ItemName: Bed  skin " + (bed.textureIndex + 1) + "/3", Host.Screen());

            TestGame.Play("press 0 Shop", "wait 0.2");
            Assert.DoesNotContain("[Shop]", Host.Screen());
        }

        [Fact]
        public void J78_TheNextMatchsShopHoldsTheAwardsWonInTheLastMatch()
        {
            int unlocked = StartMatch().UnlockedShopData.Count;
            TestGame.Play("key Alpha0", "key Minus", "key F4", "key Alpha0", "wait 0.5");
            // Presses Interact every 3 seconds, at most 15 times (45 seconds), until the main menu
            // is back.
            for (int i = 0; i < 15 && Object.FindObjectOfType<MainMenu>() == null; i++)
                TestGame.Play("press 0 Interact", "wait 3");

            // The lobby is replayed without a new boot, so the awards won stay in the same data
            // folder.
            TestGame.Play(TestGame.SoloLobby);
            Assert.True(ShopManager.Instance.UnlockedShopData.Count > unlocked);
            TestGame.Play("press 0 Shop", "wait 0.2");
            Assert.Contains("[Shop]", Host.Screen());
        }

        [Fact]
        public void J33_BuyingTwoItemsTakesTheirCostsAndListsThePurchases()
        {
            StartMatch();
            TestGame.Play("press 0 Shop", "wait 0.2", "press 0 Interact", "wait 0.2", "press 0 CategoryRight", "wait 0.2", "press 0 Interact", "wait 1.5");
            // The first item of the first tab (40) and the first item of the next tab (60) are
            // bought, leaving 200 − 100 = 100.
            Assert.Equal(200 - 40 - 60, LoopManager.Instance.Credits);
            string screen = Host.Screen();
            Assert.Contains("Cleaning Station  9s", screen);
            Assert.Contains("Bed  14s", screen);
        }

        /// <summary>A challenge hook drops the first item on the first opening: the buy takes the new first one.</summary>
        [Fact]
        public void J33_ChallengeHookOnFirstOpening_BuysFromTheRewrittenList()
        {
            var shop = StartMatch();
            ChallengeManager.Instance.isOn = true;
            // The hook takes the cleaner out of the list, so the table (30) becomes the first item
            // and 200 − 30 = 170 is left.
            ChallengeManager.Instance.Shop = list => list.RemoveAll(d => d.ItemID == "Furniture-Cleaner");
            TestGame.Play("press 0 Shop", "wait 0.2", "press 0 Interact", "wait 0.2");
            Assert.Equal("Furniture-Table", shop.shopPurchases.Last().itemID);
            Assert.Equal(200 - 30, LoopManager.Instance.Credits);
        }

        [Fact]
        public void J33_BuyingWithTooFewCreditsIsRefused()
        {
            var shop = StartMatch();
            // Twenty credits are below the 40 the first item costs.
            LoopManager.Instance.Credits = 20;
            TestGame.Play("press 0 Shop", "wait 0.2", "press 0 Interact", "wait 0.2");
            Assert.Equal(20, LoopManager.Instance.Credits);
            // After the refused buy, the purchase list is expected to hold exactly one entry.
            Assert.Single(shop.shopPurchases);
        }

        [Fact]
        public void J34_DeliveredPurchaseAppearsAsABoxAtTheDeliveryPoint()
        {
            var shop = StartMatch();
            // NavigateRight moves to the table, and 12 seconds leaves time for its box to be
            // delivered.
            TestGame.Play("press 0 Shop", "wait 0.2", "press 0 NavigateRight", "wait 0.2", "press 0 Interact", "wait 12");
            var box = DeliveredBox("Workstation_Table");
            Assert.NotNull(box);
            Assert.True(Vector3.Distance(box.transform.position, shop.deliveryTransform.position) < 1.5f);
            Assert.Contains("Table  Delivered", Host.Screen());
        }

        [Fact]
        public void J35_LockedItemIsUnlockedOnceItsAwardArrives()
        {
            var shop = StartMatch();
            Assert.DoesNotContain(shop.UnlockedShopData, d => d.ItemID == "Furniture-Portraits");
            // The mask has only the bit for the portraits award set, and the RPC goes to the
            // master client.
            AchievementsManager.Instance.GetComponent<PhotonView>().RPC("SetAwardMask", RpcTarget.MasterClient, 1 << (int)AwardType.FurniturePortraits);
            TestGame.Play("wait 0.1", "press 0 Shop", "wait 0.2", "press 0 CategoryRight", "wait 0.2", "press 0 NavigateRight", "wait 0.2");
            Assert.Contains("ItemName: Portraits", Host.Screen());
        }

        [Fact]
        public void J36_ItemCostAndCategoryOfDeliveredBoxes()
        {
            var shop = StartMatch();
            // Buys the first furniture item, the bed, then waits 25 seconds for deliveries.
            TestGame.Play("press 0 Shop", "wait 0.2", "press 0 CategoryRight", "wait 0.2", "press 0 Interact", "wait 25");
            var bed = DeliveredBox("Workstation_Bed");
            var dog = DeliveredBox("Workstation_Dog");
            Assert.Equal(60, shop.ItemCost(bed));
            Assert.Equal(ShopCategoryType.Furniture, shop.ItemCategory(bed));
            // The dog box is expected to be free and to count as a workstation.
            Assert.Equal(0, shop.ItemCost(dog));
            Assert.Equal(ShopCategoryType.Workstation, shop.ItemCategory(dog));
        }
    }
}
