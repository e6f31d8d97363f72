public class Data
{
    /// <summary>
    /// HINDER and HELP come last: StageSettingsController maps them to a fruit stage's settings, so
    /// the settings file lists the four fruit stages only.
    /// </summary>
    public enum StageId
    {
        TETRIS_APPLE,
        TETRIS_PEAR,
        TETRIS_ORANGE,
        TETRIS_BANANA,
        TETRIS_HINDER,
        TETRIS_HELP
    }
}
