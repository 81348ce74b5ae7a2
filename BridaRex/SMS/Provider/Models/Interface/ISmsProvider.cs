/*
 * Describes an SMS sender that holds a message and optional phone list, and returns a result item
 * asynchronously from SendMessage.
 */
using System.ComponentModel.DataAnnotations.Schema;
using SMS.Provider.Item;

namespace SMS.Provider.Models.Interface;

public interface ISmsProvider
{
    /// <summary>
    /// NotMapped keeps these properties out of any Entity Framework column mapping.
    /// </summary>
    [NotMapped] string Message { get; set; }

    [NotMapped] List<string>? Phones { get; set; }
    Task<SmsProviderResultItem> SendMessage();
}
