namespace ZALMEZO.Exchange.Enumerations
{
    /// <summary>
    /// The job a pipe message asks the Windows service for. The API names the jobs, the service
    /// numbers them: both names of a job are one value.
    /// </summary>
    public enum MessageTypesEnum
    {
        NONE = 0,
        CheckConnection = 1, Type1 = 1,
        RemoveDevice = 2, Type2 = 2,
        GetActiveSyncOrganizationSettings = 3, Type3 = 3,
        GetSessions = 4, Type4 = 4,
        SetOrganization = 5, Type5 = 5,
        GetDevices = 6, Type6 = 6,
        RemoveOldDevices = 7, Type7 = 7,
        GetMobileDeviceStatisticsByIdentity = 8, Type8 = 8
    }
}
