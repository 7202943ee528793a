/*
 * Exercises the achievement manager through a booted game: reports raise an achievement's counter,
 * and the progress is saved to a file and read back when the game boots again. Reaching the
 * maximum marks the achievement as achieved and grants its award. Locked achievements hold their
 * value at zero. A separate award mask, sent in as a message, decides which awards the shop
 * unlocks; earning an award alone does not unlock it.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class AchievementTests
    {
        [Fact]
        public void J76_ProgressIsSavedAndReadBackByANewManager()
        {
            // Boot returns the data folder it used; the second Boot reuses that folder, so the
            // fresh manager must load the counter from the saved file.
            string data = TestGame.Boot();
            AchievementsManager.Instance.ReportAchievement("PlayFewMatches");
            AchievementsManager.Instance.SaveJsonFile();
            Assert.True(File.Exists(Path.Combine(data, "progression-data.oos")));

            TestGame.Boot(data);
            Assert.Equal(1, AchievementsManager.Instance.achievements.Find(a => a.id == "PlayFewMatches").currValue);
        }

        [Fact]
        public void J77_ReportingCountsUpToTheMaximumAndAchieves()
        {
            TestGame.Boot();
            var manager = AchievementsManager.Instance;
            // Five reports against a maximum of three show that the counter stops at the maximum
            // rather than reaching five.
            for (int i = 0; i < 5; i++)
                manager.ReportAchievement("PlayFewMatches");

            var few = manager.achievements.Find(a => a.id == "PlayFewMatches");
            Assert.Equal(3, few.currValue);
            Assert.True(few.achieved);
            Assert.True(manager.AwardAchieved(AwardType.HeadFox));
            // A newly achieved entry is listed among the updated achievements but no longer among
            // the current ones.
            Assert.Contains(few, manager.GetUpdatedAchievements());
            Assert.DoesNotContain(few, manager.GetCurrentAchievements());
            // The title must be resolved to something other than the id-based key.
            Assert.NotEqual("Achievement-PlayFewMatches", few.title);
        }

        [Fact]
        public void J77_ALockedAchievementIsHeldBelowItsMaximum()
        {
            TestGame.Boot();
            var manager = AchievementsManager.Instance;
            // WinMediumShip starts locked, so setting it to 1 leaves its value at 0 and it is not
            // achieved.
            manager.SetValueAchievement("WinMediumShip", 1);

            var medium = manager.achievements.Find(a => a.id == "WinMediumShip");
            Assert.False(medium.unlocked);
            Assert.False(medium.achieved);
            Assert.Equal(0, medium.currValue);
        }

        [Fact]
        public void J78_AwardMaskIsMergedAndGatesShopUnlocks()
        {
            TestGame.Boot();
            var manager = AchievementsManager.Instance;
            Assert.True(manager.maskReady);
            Assert.False(manager.ShopUnlock(AwardType.FurnitureDog));

            manager.ReportAchievement("StartSoloMatch");
            Assert.True(manager.AwardAchieved(AwardType.FurnitureDog));
            // Achieving the award is not enough; the shop also needs the award's bit in the mask.
            Assert.False(manager.ShopUnlock(AwardType.FurnitureDog));

            // The mask holds one bit per award type, so it sets only the FurnitureDog bit; an enum
            // value of n gives 1 << n.
            manager.SendMessage("SetAwardMask", 1 << (int)AwardType.FurnitureDog);
            Assert.True(manager.ShopUnlock(AwardType.FurnitureDog));
        }
    }
}
