using System;

namespace ZALMEZO.Exchange.License
{
    public enum SelectedLicenseTypeEnum
    {
        Offline = 1,
        Online = 2
    }

    public enum LicenseTypeEnum
    {
        Trial = 1
    }

    /// <summary>
    /// The stored licence row (JSON of the LicenseSettings setting): LicenseData1 is the offline
    /// .lic text, LicenseData2 the online licence, both encrypted with the product key.
    /// </summary>
    public class LicenseInfoItem
    {
        public SelectedLicenseTypeEnum SelectedLicenseType { get; set; }
        public string LicenseData1 { get; set; }
        public string LicenseData2 { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerPassword { get; set; }
        public string PrimaryLicense { get; set; }
    }

    /// <summary>
    /// The stored licence read back, with this machine's id.
    /// </summary>
    public class LicenseInfoModel
    {
        public string MachineID { get; set; }
        public SelectedLicenseTypeEnum SelectedLicenseType { get; set; }
        public LicenseData1Item LicenseData1 { get; set; }
        public t_LicensePackage LicenseData2 { get; set; }
        public string CustomerEmail { get; set; }
        public string PrimaryLicense { get; set; }
    }

    /// <summary>
    /// An offline licence: for which machine, what kind, until when (or for ever).
    /// </summary>
    public class LicenseData1Item
    {
        public int IsLicenseInfinitive { get; set; }
        public LicenseTypeEnum LicenseType { get; set; }
        public DateTime LicenseExpireDate { get; set; }
        public string MachineID { get; set; }
    }

    /// <summary>
    /// An online licence as the licence server gives it.
    /// </summary>
    public class t_LicensePackage
    {
        public t_License License { get; set; }
    }

    public class t_License
    {
        public int IsLicenseInfinitive { get; set; }
        public int IsExpired { get; set; }
        public int IsEnabled { get; set; }
        public int IsActivated { get; set; }
        public LicenseTypeEnum LicenseType { get; set; }
        public DateTime LicenseExpireDate { get; set; }
    }

    public class LicenseSaveDto
    {
        public SelectedLicenseTypeEnum SelectedLicenseType { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerPassword { get; set; }
    }

    public class OnlineLicenseLoginCustomerRequestItemDto
    {
        public string CustomerEmail { get; set; }
        public string CustomerPassword { get; set; }
    }

    public class OnlineLicenseCheckLicenseRequestItem
    {
        public Guid ProductGuid { get; set; }
        public Guid ProductVersion { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerPassword { get; set; }
        public string MachineID { get; set; }
        public string Token { get; set; }
    }
}
