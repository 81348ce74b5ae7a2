/*
 * Chooses how SQL Server sign-in is done: WA (1) is labelled Windows Authentication, SA (2) SQL
 * Authentication.
 */
using ZENRILIO.Extensions;
using System.ComponentModel.DataAnnotations;

namespace ZENRILIO.Items
{
    public enum MSSQLAuthenticationTypeEnum
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "Windows Authentication")]
        WA = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "SQL Authentication")]
        SA,
    }
}
