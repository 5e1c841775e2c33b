//The game's achievements; the order indexes AndroidPlayManager.AchievID.
public enum eAchievements
{
    Takeoff,
    SkyPilot,
    AerostaticBalloon,
    SPAAAAAAAAACE,
    AtLeast,
    AmbiciousBalloon,
    WhatAreYouBuying,
    RichDude,
    MoneyHoneyMoney,
    Spiked,
    ThatHurts,
    DrBeeees,
    LearnToFly,
    FlyYouFool,
    DeadNoPls,
    ZZZ,
    ShooShoo,
    RoughBalloon,
    Majestic,
    BalloonParty,
    YouAreNotAlone
}
