using AutoMapper;
using ZALMEZO.Domain.AutoMapper;

namespace ZALMEZO.Infrustructure.AutoMapper;

/// <summary>
/// Maps between the entities and their DTOs by the domain's AutoMapper profile.
/// </summary>
public interface IEDMMapper
{
    TDest Map<TDest>(object source);
}

public class EDMMapper : IEDMMapper
{
    private readonly IMapper _mapper = new MapperConfiguration(c => c.AddProfile<AutoMapperProfile>()).CreateMapper();

    public TDest Map<TDest>(object source) => _mapper.Map<TDest>(source);
}
