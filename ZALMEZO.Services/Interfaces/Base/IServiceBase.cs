namespace ZALMEZO.Services.Interfaces.Base;

/// <summary>
/// Marks the application's services.
/// </summary>
public interface IServiceBase
{
}
