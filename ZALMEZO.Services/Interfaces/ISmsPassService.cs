using ZALMEZO.Services.Interfaces.Base;

namespace ZALMEZO.Services.Interfaces;

public interface ISmsPassService<TDto> : IServiceBase
{
}
