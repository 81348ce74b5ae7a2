namespace ZALMEZO.Common.Enums
{
    /// <summary>
    /// Exchange's values of msExchDeviceAccessStateReason: 1 a global (organisation) rule, 2 an
    /// individual decision.
    /// </summary>
    public enum DeviceAccessStateReason
    {
        GlobalBlacklist = 1,
        Individual = 2
    }
}
