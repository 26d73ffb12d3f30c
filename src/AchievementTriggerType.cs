/// <summary>
/// Game events that count towards achievements; the achievement data names its trigger by these
/// words.
/// </summary>
public enum AchievementTriggerType
{
    LEVEL_TUTORIAL_END,
    STA_SPEED_BOOST,
    POW_CHAMOMILE,
    POW_HYPNOTIC,
    POW_ANVIL,
    MIC_BONEFIX,
    MIC_CHEMZ,
    MIC_CLEAN,
    MIC_FEED,
    MIC_FLOWER,
    MIC_MAKEUP,
    MA3_KILL,
    MA3_ESCAPE,
    ALL_ZOMBIES_UNLOCKED,
    ALL_GRAVEYARDGAMES_PLAYED,
    ALL_TOWNS_FINISHED,
    ALL_TOWNS_FINISHED_LOCAMODE,
    ALL_VEHICLE_TOWNS_FINISHED,
    ALL_LEVELS_EXPERT,
    ALL_LEVELS_PERFECT
}
