namespace ZALMEZO.Common.Enums
{
    /// <summary>
    /// How long a cached item lives: Microsoft as long as a signed-in session (60 minutes),
    /// TwelveHours, Day, and Long for a week.
    /// </summary>
    public enum CacheDurationEnum
    {
        Microsoft = 1,
        TwelveHours,
        Day,
        Long
    }
}
