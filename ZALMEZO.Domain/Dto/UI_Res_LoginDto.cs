/*
 * Carries a SamAccountName together with a ValidPeriod double value.
 */
namespace ZALMEZO.Domain.Dto;

public class UI_Res_LoginDto
{
    public string SamAccountName { get; set; }

    public double ValidPeriod { get; set; }
}
