/*
 * Pairs a SamAccountName with the t_DomainsDto domain record it is matched against.
 */
namespace ZALMEZO.Domain.Dto;

public class AdGetUsersAndGroupsByDomainItem
{
    public string SamAccountName { get; set; }

    public t_DomainsDto Domain { get; set; }
}
