/*
 * Two-value setting that picks between a day mode and a night mode.
 */
namespace Zalnorel.Global
{
    public enum DayNightModeEnum
    {
        Day,
        Night
    }
}
