using ZALMEZO.Common.Items;
using ZALMEZO.Services.Interfaces.Base;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Interfaces
{

    public interface ILoginService<TDto> : IServiceBase
    {
        /// <summary>
        /// This is a method to do login the ZALMEZO application
        /// </summary>
        /// <param name="obj">LoginRequestItem</param>     
        /// <returns>Task<TDto></returns>
        public Task<TDto> LoginZALMEZO(LoginRequestItem obj);
        
        /// <summary>
        /// This is a method to do logout the ZALMEZO application
        /// </summary>
        /// <returns>Task<TDto></returns>
        public Task<TDto> RemoveCacheZALMEZO();

        /// <summary>
        /// This is a method to do otp with sms processing by ZALMEZO application
        /// </summary>
        /// <returns>Task<TDto></returns>
        public Task<TDto> SmsPassZALMEZO(SmsPassItem smsPassItem);
        /// <summary>
        /// Checks the user's entry against the captcha stored under the key before issuing a token.
        /// </summary>
        public Task<TDto> GenerateTokenCaptcha(string captchaKey, string captchaUserEntry);
        /// <summary>
        /// Produces a new captcha for the login form.
        /// </summary>
        Task<ResultItem> GenerateCaptcha();
    }
}
