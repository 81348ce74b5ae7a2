using ZALMEZO.Common.Items;
using ZALMEZO.Services.Interfaces.Base;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Interfaces
{
    /// <summary>
    /// Device operations; most return the service's TDto rather than ResultItem, despite what the
    /// doc comments say.
    /// </summary>
    public interface IDeviceService<TDto> : IServiceBase
    {
        /// <summary>
        /// This is a method to do get my device list
        /// </summary>
        /// <param name="dto">RequestItem</param>     
        /// <returns>ResultItem</returns>
        public Task<TDto> GetMyDeviceList(RequestItem dto);

        /// <summary>
        /// This is a method to do get all device list
        /// </summary>
        /// <param name="dto">RequestItem</param>     
        /// <returns>ResultItem</returns>
        public Task<TDto> GetAllDeviceList(RequestItem dto);

        /// <summary>
        /// This is a method to do get all device list
        /// </summary>
        /// <param name="dto">RequestItem</param>     
        /// <returns>ResultItem</returns>
        public Task<TDto> GetAllDeviceList2(RequestItem dto);
        

        /// <summary>
        /// This is a method to do get all device models
        /// </summary>
        /// <param name="dto">RequestItem</param>     
        /// <returns>ResultItem</returns>
        public Task<ResultItem> GetAllDeviceModels(RequestItem dto);

        /// <summary>
        /// This is a method to do allow device
        /// </summary>
        /// <param name="dto">RequestItem</param>     
        /// <returns>ResultItem</returns>
        public Task<TDto> AllowDevice(RequestItem dto);

        /// <summary>
        /// This is a method to do block device
        /// </summary>
        /// <param name="dto">RequestItem</param>     
        /// <returns>ResultItem</returns>
        public Task<TDto> BlockDevice(RequestItem dto);

        /// <summary>
        /// This is a method to do make search using device type and device id
        /// </summary>
        /// <param name="dto">RequestItem</param>     
        /// <returns>ResultItem</returns>
        public Task<TDto> MakeSearch(RequestItem dto);

        /// <summary>
        /// This is a method to do get device details using guid
        /// </summary>
        /// <param name="dto">RequestItem</param>     
        /// <returns>ResultItem</returns>
        public Task<TDto> GetDeviceDetails(RequestItem dto);
    }
}
