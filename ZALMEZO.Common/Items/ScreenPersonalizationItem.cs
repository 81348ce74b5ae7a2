using System;

namespace ZALMEZO.Common.Items
{
    /// <summary>
    /// The stored look of the screens: logo, background and favicon as Base64 images.
    /// </summary>
    public class ScreenPersonalizationItem
    {
        public string LogoBase { get; set; }
        public string Background { get; set; }
        public string Favicon { get; set; }
        public Guid LastModifyGuid { get; set; }
    }
}
