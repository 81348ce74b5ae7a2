/*
 * Setting group kinds; values start at 1, so default 0 matches no member.
 */
namespace ZALMEZO.Domain.Dto
{
    public enum SettingGroupTypeEnum
    {
        DefaultSettings = 1,
        GroomingSettings = 2,
        ZALMEZO = 3
    }
}
