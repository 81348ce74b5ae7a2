/*
 * Holds the unit of work and mapper that derived services pass to this constructor and then share
 * as read-only public fields.
 */
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Infrustructure.AutoMapper;

namespace ZALMEZO.Services.Services.Base
{
    public class ServiceBase
    {
        public ServiceBase(IUnitOfWork unitofwork, IEDMMapper mapper)
        {
            _unitofwork = unitofwork;
            _mapper = mapper;
        }
        public readonly IUnitOfWork _unitofwork;
        public readonly IEDMMapper _mapper;
    }
}
