using Microsoft.AspNetCore.Http;

namespace ZALMEZO.Domain.Dto;

/// <summary>
/// The images a user uploads to personalise the screens; any of them may be left out.
/// </summary>
public class ScreenPersonalizationDto
{
    public IFormFile LogoBase { get; set; }
    public IFormFile Background { get; set; }
    public IFormFile Favicon { get; set; }
}
