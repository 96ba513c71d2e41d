namespace XEnum
{
    /// <summary>
    /// The difficulty levels as the save data holds them, for balancing by difficulty.
    /// </summary>
    public static class DifficultyBalanceLevelConfig
    {
        public const int Level_Easy = (int)EDifficultyType.Easy;
        public const int Level_Normal = (int)EDifficultyType.Normal;
        public const int Level_Hard = (int)EDifficultyType.Difficulty;
    }
}
