/*
 * Numbers log severities from 1 upward, so zero matches no member.
 */
using System.ComponentModel.DataAnnotations;
using ZENRILIO.Extensions;

namespace ZENRILIO.Enums
{
    public enum LogSeverityEnum
    {
        Information = 1, Warning, Error
    }
}
