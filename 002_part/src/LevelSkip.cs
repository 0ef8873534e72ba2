/*
 * Tracks a capped allowance of level skips. A counter under "levelskips" holds how many skips are
 * used, and skipped level numbers go into a comma list whose data type depends on two
 * GameplayTests flags. Consume and refund change both the list and the counter, while the queries
 * read only one of them.
 */
using UnityEngine;

public class LevelSkip : MonoBehaviour
{
    public const int MaxLevelSkips = 3;
    
    public static int GetRemainingSkips()
    {
        int totalAllowed = MaxLevelSkips;
        int levelSkips = DataStorage.GetInt("levelskips");
        // A stored count outside 0..3 is clamped first, so 5 gives 0 remaining and -2 gives 3
        // remaining.
        int allowedSkips = Mathf.Clamp(levelSkips, 0, totalAllowed);
        int remainingSkips = totalAllowed - allowedSkips;
        return remainingSkips;
    }
    
    public static bool CanSkipLevel()
    {
        return GetRemainingSkips() > 0;
    }
    
    public static bool HasSkippedLevel(int level)
    {
        DataTypes type = GetDataType();
        return HasSkippedLevel(level, type);
    }
    
    public static bool HasSkippedLevel(int level, DataTypes type)
    {
        return DataStorage.HasCommaListValue(type, level);
    }
    
    public static void ConsumeSkipLevel(int level)
    {
        DataTypes type = GetDataType();
        // The level is recorded even when the counter is already at the cap; the clamp keeps the
        // counter at 3, so a fourth consume leaves it at 3.
        DataStorage.AddCommaListValue(type, level);  
        
        int totalAllowed = MaxLevelSkips;
        
        int levelSkips = DataStorage.GetInt("levelskips");
        levelSkips = Mathf.Clamp(levelSkips+1, 0, totalAllowed);
        DataStorage.AddInt("levelskips", levelSkips);
    }
    
    public static void RefundSkipLevel(int level)
    {
        DataTypes type = GetDataType();
        DataStorage.RemoveCommaListValue(type, level);  
        
        int totalAllowed = MaxLevelSkips;
        
        int levelSkips = DataStorage.GetInt("levelskips");
        // Refunding with nothing used keeps the counter at 0.
        levelSkips = Mathf.Clamp(levelSkips-1, 0, totalAllowed);
        DataStorage.AddInt("levelskips", levelSkips);    
    }
    
    private static DataTypes GetDataType()
    {
        DataTypes type;
        // LevelSkippedPuzzle is chosen only when both flags are true; every other combination uses
        // LevelSkippedTap.
        if(GameplayTests.tapModeListen && GameplayTests.msucTap)
        {
            type = DataTypes.LevelSkippedPuzzle;
        }
        else
        {
            type = DataTypes.LevelSkippedTap;
        }
        
        return type;
    }
}
