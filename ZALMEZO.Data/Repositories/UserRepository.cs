/*
 * Reads one user by GUID and inserts batches of users built from DTOs, both through the shared
 * context. The read catches exceptions, logs the message and returns a failed item. The batch
 * insert has no handler, so a failing save reaches the caller as an exception.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Common.Enums;
using ZALMEZO.Data.Helpers;
using System.Diagnostics;
using ZALMEZO.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using System.Net;
using static System.Collections.Specialized.BitVector32;
using ZALMEZO.Data.Context;
using ZALMEZO.Data.Generics;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Data.Repositories.Base;
using ZALMEZO.Common.Generics;
using ZALMEZO.Domain.Dto;

namespace ZALMEZO.Data.Repositories
{
    public class UserRepository : GenericRepository<t_Users>, IUserRepository
    {
        private readonly AppDbContext appDbContext;

        public UserRepository(AppDbContext context) : base(context)
        {
        }

        public async Task<ResultItem> GetByGuid(Guid userGuid)
        {
            try
            {
                // Deleted users are skipped, so a GUID whose row has IsDeleted set reads as not
                // found.
                t_Users usersObj = await _context.t_Users.FirstOrDefaultAsync(x => x.ObjectGUID.Equals(userGuid) && x.IsDeleted == 0);
                if (usersObj != null)
                {
                    t_UsersDto userDto = usersObj.ToMap<t_UsersDto>();
                    return await Task.FromResult(new ResultItem { Success = true, ResultObject = userDto });
                }
                // A missing user is still a success, only with no ResultObject, so callers tell
                // found from not found by checking ResultObject.
                return await Task.FromResult(new ResultItem { Success = true });
            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.UserRepository, ex.Message);
                // This failure uses status 400, and its message carries the exception text and
                // stack trace.
                return await Task.FromResult(new ResultItem { Success = false, ResultMessage = ex.Message + " " + ex.StackTrace, ErrorCode = "-1", ResultHttpStatusCode = HttpStatusCode.BadRequest });
            }
        }

        /// <summary>
        /// Copies the directory identity fields of each DTO into a new enabled, not deleted row
        /// stamped with the session user and local time, then saves all rows in one
        /// SaveChangesAsync call; an empty list returns success without writing.
        /// </summary>
        public async Task<ResultItem> AddList(List<t_UsersDto> users)
        {
            List<t_Users> insertList = new List<t_Users>();
            foreach (var user in users)
            {
                t_Users userItem = new t_Users();
                userItem.CreatedBy = SessionHelper.User.User.ObjectGuid;
                userItem.CreatedAt = DateTime.Now;
                userItem.IsDeleted = 0;
                userItem.IsEnabled = 1;
                userItem.ObjectGUID = user.ObjectGUID;
                userItem.ObjectSid = user.ObjectSid;
                userItem.SamAccountName = user.SamAccountName;
                userItem.PrincipalName = user.PrincipalName;
                userItem.DistinguishedName = user.DistinguishedName;
                userItem.Mail = user.Mail;
                userItem.DomainObjectGUID = user.DomainObjectGUID;
                userItem.DisplayName = user.DisplayName;
                insertList.Add(userItem);
            }
            await _context.t_Users.AddRangeAsync(insertList);
            await _context.SaveChangesAsync();
            var resultItem = new ResultItem { Success = true, ResultMessage = "", ResultHttpStatusCode = HttpStatusCode.OK, ErrorCode = "" };
            return resultItem;
        }
    }
}
