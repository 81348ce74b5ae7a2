/*
 * Exposes t_ReleaseNotes through IReleaseNotesRepository; it adds no members, so all its behavior
 * comes from GenericRepository working on the context given to the constructor.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using static System.Collections.Specialized.BitVector32;
using ZALMEZO.Data.Context;
using ZALMEZO.Data.Generics;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Data.Repositories.Base;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Common.Generics;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Data.Repositories
{
    public class ReleaseNotesRepository : GenericRepository<t_ReleaseNotes>, IReleaseNotesRepository
    {
        public ReleaseNotesRepository(AppDbContext context) : base(context)
        {
        }
    }
}
