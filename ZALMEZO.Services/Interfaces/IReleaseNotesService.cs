using ZALMEZO.Common.Items;
using ZALMEZO.Services.Interfaces.Base;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Interfaces
{

    /// <summary>
    /// Returns release notes for a version and culture; useAllVersion widens the result beyond the
    /// single version.
    /// </summary>
    public interface IReleaseNotesService<TEntity> : IServiceBase
    {
        /// <summary>
        /// This is a method to Get ReleaseNotes
        /// </summary>
        /// <returns>ResultItem</returns>
        public Task<ResultItem> GetReleaseNotes(string version, string cultureName, bool useAllVersion);
    }
}
