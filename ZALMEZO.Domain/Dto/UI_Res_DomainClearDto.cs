/*
 * Carries a domain's FQDN and ObjectSID as a pair of strings.
 */
namespace ZALMEZO.Domain.Dto;

public class UI_Res_DomainClearDto
{
    public string FQDN { get; set; }

    public string ObjectSID { get; set; }
}
