namespace ZALMEZO.Common.Enums
{
    /// <summary>
    /// Exchange's values of msExchDeviceAccessState.
    /// </summary>
    public enum DeviceAccessState
    {
        None = 0,
        Allowed = 1,
        Blocked = 2,
        Quarantined = 3
    }
}
