/*
 * Carries a version string, a culture name and a UseAllVersion flag as one request.
 */
namespace ZALMEZO.Domain.Dto;

public class ReleaseNotesRequestDto
{
    public string Version { get; set; }

    public string CultureName { get; set; }

    public bool UseAllVersion { get; set; }
}
