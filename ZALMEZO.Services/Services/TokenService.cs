/*
 * Issues HMAC-SHA256-signed JWTs for a signed-in user. GetTokenAsync passes the configured secret
 * and lifetime to CreateTokenAsync, which stores the whole login item in a single claim. Failures
 * do not throw; they give an empty token with Result false.
 */
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Helpers;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Services.Interfaces;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Services
{
    public class TokenService : ITokenService
    {
        private ClaimsIdentity SetClaims(LoginUserGroupItem loginReturnItem)
        {
            // The entire item, with user and roles, is serialized to compact JSON and stored as
            // the Name claim, so the token carries it as one string.
            return new ClaimsIdentity(new Claim[] { new Claim(ClaimTypes.Name, Singleton<JsonHelper>.Instance.SerializeObject(loginReturnItem, isIndented: false)) });
        }

        private async Task<(string TokenHandler, bool Result)> CreateTokenAsync(LoginUserGroupItem loginItem, string secret, double tokenExpireValue)
        {
            try
            {
                // A null item gives the same empty, false result as a failure, without logging.
                if (loginItem == null)
                {
                    return (TokenHandler: string.Empty, Result: false);
                }

                JwtSecurityTokenHandler tokenHandler = new JwtSecurityTokenHandler();

                var keyBytes = secret.ToByteArray();

                SecurityTokenDescriptor tokenDescriptor = new SecurityTokenDescriptor()
                {
                    Subject = SetClaims(loginItem),
                    Expires = DateTime.UtcNow.AddMinutes(tokenExpireValue),
                    SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(keyBytes), SecurityAlgorithms.HmacSha256)
                };

                var createtoken = tokenHandler.CreateToken(tokenDescriptor);
                // No real asynchronous work happens here; Task.FromResult only wraps the written
                // compact token string.
                return await Task.FromResult((TokenHandler: tokenHandler.WriteToken(createtoken), Result: true));
            }
            catch (Exception ex)
            {
                // Any failure, such as a signing key the handler rejects, is logged and turned
                // into the empty result.
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.CreateTokenFailed, ex.ToString());
                return (TokenHandler: string.Empty, Result: false);
            }
        }

        public async Task<(string TokenHandler, bool Result)> GetTokenAsync(LoginUserGroupItem item)
        {
            return await CreateTokenAsync(item,
                JwtSettingsConstants.Secret,
                JwtSettingsConstants.ExpireTimeMinute
                );
        }
    }
}
