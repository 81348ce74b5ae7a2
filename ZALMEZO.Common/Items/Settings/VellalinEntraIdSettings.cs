using ZALMEZO.Common.Generics;

namespace ZALMEZO.Common.Items.Settings
{
    /// <summary>
    /// The "VellalinEntraIdSettings" settings: when VellalinEntraId is on, role members are
    /// resolved from the local users and groups tables instead of the directory.
    /// </summary>
    public class VellalinEntraIdSettings : Singleton<VellalinEntraIdSettings>
    {
        public bool VellalinEntraId { get; set; }
    }
}
