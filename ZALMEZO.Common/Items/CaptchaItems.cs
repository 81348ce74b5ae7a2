using System;

namespace ZALMEZO.Common.Items
{
    /// <summary>
    /// The "CaptchaOptions" settings: the image width and how long a captcha stays valid.
    /// </summary>
    public class CaptchaOptionsItem
    {
        public int ImageWidth { get; set; }
        public int CaptchaExpireSecond { get; set; }
    }

    /// <summary>
    /// A captcha as the login screen gets it: the PNG as Base64 and the key that carries the code.
    /// </summary>
    public class CaptchaItem
    {
        public string ImageBase64 { get; set; }
        public string Key { get; set; }
    }

    /// <summary>
    /// What a captcha key holds (encrypted): the code and until when it is valid.
    /// </summary>
    public class CaptchaInfoItem
    {
        public DateTime ExpireDate { get; set; }
        public string Value { get; set; }
    }
}
