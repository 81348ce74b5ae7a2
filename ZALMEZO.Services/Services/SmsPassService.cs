/*
 * Declares a service for t_SmsPassDto that adds no members of its own, relying on ServiceBase for
 * shared behavior.
 */
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Services.Services.Base;
using ZALMEZO.Services.Interfaces;

namespace ZALMEZO.Services.Services
{
    public class SmsPassService : ServiceBase, ISmsPassService<t_SmsPassDto>
    {
        /// <summary>
        /// Passes both dependencies straight to the base constructor; this class keeps no fields of
        /// its own.
        /// </summary>
        public SmsPassService(IUnitOfWork unitOfWork, IEDMMapper mapper) : base(unitOfWork, mapper)
        {
        }
    }
}
