using System;

namespace ZALMEZO.Common.Items
{
    public class LoginRequestItem
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string CaptchaKey { get; set; }
        public string CaptchaUserEntry { get; set; }
        public Guid Domain { get; set; }
    }
}
