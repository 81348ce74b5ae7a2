/*
 * Gives a script update outcome; Success is zero and so the default.
 */
using System.ComponentModel.DataAnnotations;
using ZENRILIO.Extensions;

namespace ZENRILIO.Enums
{
    public enum DDLUpdateScriptStatusTypeEnum
    {
        Success, Error
    }
}
