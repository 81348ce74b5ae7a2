/*
 * Checks that a value is a valid GUID through a data-annotations attribute nested inside an
 * otherwise empty class.
 */
using ZENRILIO.Extensions;
using System.ComponentModel.DataAnnotations;

namespace ZENRILIO.Attributes
{
    public class RequiredGuid
    {
        public RequiredGuid()
        {
            
        }
        public class RequiredGuidAttribute : ValidationAttribute
        {
            public RequiredGuidAttribute()
            {
                // The validation framework fills {0} with the member's display name when it
                // formats the message.
                ErrorMessage = "{0} is required as valid guid.";
            }

            public override bool IsValid(object value)
            {
                return value.IsValidGuid(false);
            }
        }
    }
}
