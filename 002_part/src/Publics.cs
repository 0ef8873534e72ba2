/*
 * Shared enums listing robot kinds, particle effect kinds and level progress events (started,
 * completed, skipped by tap or puzzle).
 */
using UnityEngine;

public enum RobotTypes
{
    Afrobot,
    Babybot,
    Ballbot,
    Roboto,
    Scissorbot,
    Trashbot,
    Trashbot_Rusted,
    Roboto_Rusted
}

public enum ParticleEffectType
{
    ItemBroken,
    ItemHitProper
}

public enum DataTypes
{
    LevelStarted,
    LevelCompleted,
    LevelCompletedTap,
    LevelSkippedTap,
    LevelSkippedPuzzle
}
