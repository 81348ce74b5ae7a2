/*
 * Login response: the inherited SMS and captcha flags plus a list of domain entries.
 */
using System.Collections.Generic;

namespace ZALMEZO.Domain.Dto.Base
{
    public class LoginResponseDto: LoginControlParameterDto
    {
        public List<t_DomainsLoginDto> t_DomainsLoginDtoList { get; set; }

        /// <summary>
        /// Starts the list empty so callers can add without a null check.
        /// </summary>
        public LoginResponseDto()
        {
            t_DomainsLoginDtoList = new List<t_DomainsLoginDto>();
        }
    }
}
