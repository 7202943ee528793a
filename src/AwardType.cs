/// <summary>
/// Rewards granted by achievements. AchievementsManager packs the awards into an int mask with
/// 1 << (int)award and ShopUnlock tests that mask for shop items, while every other check
/// (heads, ship sizes, weekly challenge, alien mutations) looks at the award list itself.
/// None (0) is the "no requisite" default of a shop entry. The shop awards (furniture, golden
/// items, the armchair) take bits 1 to 28, one each. C# takes an int shift count modulo 32,
/// so the remaining awards, which never gate a shop item, are numbered so that their bit
/// always falls on 29, 30, 31 or 0 and never on a shop award's bit.
/// </summary>
public enum AwardType
{
    None = 0,
    BrownArmChair = 1,
    FurnitureBed = 2,
    FurnitureBed2 = 3,
    FurnitureBed3 = 4,
    FurnitureBookshelf = 5,
    FurnitureCouch2 = 6,
    FurnitureCouch3 = 7,
    FurnitureCouch4 = 8,
    FurnitureDog = 9,
    FurnitureFloombaFood = 10,
    FurnitureFloombaWater = 11,
    FurnitureKitchenTable = 12,
    FurnitureLamp = 13,
    FurnitureMixer = 14,
    FurniturePlant = 15,
    FurniturePlant2 = 16,
    FurniturePortraits = 17,
    FurnitureRefrigerator = 18,
    FurnitureRobotics = 19,
    FurnitureRug2 = 20,
    FurnitureRug3 = 21,
    FurnitureSink = 22,
    FurnitureTV = 23,
    GoldenBike = 24,
    GoldenCleanerBot = 25,
    GoldenFridge = 26,
    GoldenMacrowave = 27,
    GoldenMixer = 28,

    // Not shop requisites: bit (value % 32) is 29, 30, 31 or 0.
    HeadAlien = 29,
    HeadFox = 30,
    HeadShark = 31,
    HeadSloth = 32,
    HeadSlug = 61,
    SizeSmall = 62,
    SizeMedium = 63,
    SizeLarge = 64,
    WeeklyChallenge = 93,
    AlienBulky = 94,
    AlienLeader = 95,
    AlienSnoozer = 96,
    AlienSpiky = 125,
    AlienSpitter = 126,
    AlienSwimmer = 127
}
