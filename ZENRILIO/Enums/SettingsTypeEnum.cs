/*
 * Numbers the kinds of settings from 1. The Display attribute of each member holds a GUID string
 * rather than a readable label, so reading the display name yields that GUID.
 */
using ZENRILIO.Extensions;

namespace ZENRILIO.Enums
{
    public enum SettingsTypeEnum
    {
        /// <summary>
        /// AgentSettings is 1 and later members follow in order up to MachineSettings at 10, so
        /// zero matches no kind; the GUID texts must stay exactly as written.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "00be1394-377e-4413-9c49-abe99a496b26")] AgentSettings = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "d428dad6-950d-4c12-b716-ba413c8a567d")] ServerSettings,
        [System.ComponentModel.DataAnnotations.Display(Name = "f594716f-30d5-460a-8bd6-ceff867ff132")] EventGrooming,
        [System.ComponentModel.DataAnnotations.Display(Name = "dd398448-5cc5-4f5f-9573-0b6c0f9f3492")] SessionGrooming, 
        [System.ComponentModel.DataAnnotations.Display(Name = "4ee13dbb-5770-495a-8172-66f67521be40")] BuiltInUserSettings, 
        [System.ComponentModel.DataAnnotations.Display(Name = "a0cbe167-53d6-4694-82c6-626bf9bba3ef")] DatabaseSettings, 
        [System.ComponentModel.DataAnnotations.Display(Name = "45504f1d-5cf1-4125-aeff-dd64d07d36b9")] NotificationSettings, 
        [System.ComponentModel.DataAnnotations.Display(Name = "d1c2d074-6c37-468e-b10a-6d678883bca3")] SyslogSettings, 
        [System.ComponentModel.DataAnnotations.Display(Name = "5f415201-56dd-4d0f-b38b-8af69b9fce6c")] LicenseSettings, 
        [System.ComponentModel.DataAnnotations.Display(Name = "7a45e58b-3258-473c-a82e-e1448f414efc")] MachineSettings
    }
}
