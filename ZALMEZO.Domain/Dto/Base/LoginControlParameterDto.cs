/*
 * Holds two flags saying whether SMS and captcha steps are enabled.
 */
namespace ZALMEZO.Domain.Dto.Base
{
    public class LoginControlParameterDto
    {
        public bool isSmsEnable { get; set; }
        public bool isCaptchaEnable { get; set; }
    }
}
