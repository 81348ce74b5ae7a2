/*
 * Marks a new install or an upgrade; None (0) is the default.
 */
namespace ZENRILIO.Items
{
    public enum InstallationTypeEnum { None = 0, NewInstallation, UpgradeInstallation }
}
