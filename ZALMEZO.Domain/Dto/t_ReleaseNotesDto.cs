using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Dto.Base;

namespace ZALMEZO.Domain.Dto;

/// <summary>
/// Transfer form of one release note: a row GUID, the version and culture it applies to (each up to
/// 10 characters) and a description of at most 1024 characters.
/// </summary>
public class t_ReleaseNotesDto : DtoBase
{
    [RequiredGuid]
    public System.Guid RowGuid { get; set; }

    [Required]
    [MaxLength(10)]
    public string ReleasedVersion { get; set; }

    [Required]
    [MaxLength(10)]
    public string CultureName { get; set; }

    [Required]
    [MaxLength(1024)]
    public string Description { get; set; }
}
