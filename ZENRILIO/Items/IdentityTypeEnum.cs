/*
 * Names two identity kinds, Local System (1) and Custom Account (2), each with a display label;
 * zero matches neither.
 */
using ZENRILIO.Extensions;
using System.ComponentModel.DataAnnotations;

namespace ZENRILIO.Items
{
    public enum IdentityTypeEnum
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "Local System")]
        LocalSystem = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "Custom Account")]
        CustomAccount,
    }    
}
