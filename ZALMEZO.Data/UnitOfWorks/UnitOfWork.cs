/*
 * Groups one database context with a set of repositories passed in together, exposes the
 * repositories as properties, and saves pending context changes in one call. Dispose releases the
 * context, and later calls do nothing.
 */
using System;
using System.Threading.Tasks;
using ZALMEZO.Data.Context;
using ZALMEZO.Data.Interfaces;

namespace ZALMEZO.Data.UnitOfWorks
{
    public class UnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// The only object CommitChangesAsync saves through and the only resource Dispose releases.
        /// </summary>
        private readonly AppDbContext _context;
        /// <summary>
        /// Makes Dispose idempotent, so a second call skips disposing the context.
        /// </summary>
        private bool disposed = false;

        public ILogsRepository LogsRepository { get; private set; }
        public IDomainRepository DomainRepository { get; private set; }
        public IRolesMapRepository RolesMapRepository { get; private set; }
        public IUserRepository UserRepository { get; private set; }
        public IRolesRepository RolesRepository { get; private set; }
        /// <summary>
        /// This setter and those of EventLogsRepository, LookupsRepository and
        /// ReleaseNotesRepository are public, so callers can swap them after construction.
        /// </summary>
        public ISmsPassRepository SmsPassRepository { get; set; }
        public ISettingsRepository SettingsRepository { get; private set; }
        public IFastReportReportsitory FastReportReportsitory { get; private set; }
        public IEventLogsRepository EventLogsRepository { get; set; }
        public ILookupsRepository LookupsRepository { get; set; }
        public IReleaseNotesRepository ReleaseNotesRepository { get; set; }

        /// <summary>
        /// Each argument is stored unchanged with no null check, so a null shows up only when that
        /// property is used.
        /// </summary>
        public UnitOfWork(
            AppDbContext context,
            ILogsRepository LogsRepository,
            IDomainRepository DomainRepository,
            IRolesMapRepository RolesMapRepository,
            IUserRepository UserRepository,
            IRolesRepository RolesRepository,
            ISettingsRepository SettingsRepository,
            ISmsPassRepository smsPassRepository,
            IFastReportReportsitory fastReportReportsitory,
            IEventLogsRepository eventLogsRepository,
            ILookupsRepository lookupsRepository,
            IReleaseNotesRepository releaseNotesRepository)
        {
            _context = context;
            this.LogsRepository = LogsRepository;
            this.DomainRepository = DomainRepository;
            this.RolesMapRepository = RolesMapRepository;
            this.UserRepository = UserRepository;
            this.RolesRepository = RolesRepository;
            this.SettingsRepository = SettingsRepository;
            this.SmsPassRepository = smsPassRepository;
            this.FastReportReportsitory = fastReportReportsitory;
            this.EventLogsRepository = eventLogsRepository;
            this.LookupsRepository = lookupsRepository;
            this.ReleaseNotesRepository = releaseNotesRepository;
        }

        public async Task<int> CommitChangesAsync()
        {
            // Returns the number of state entries that SaveChangesAsync reports as written.
            return await _context.SaveChangesAsync();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
                if (disposing)
                    try { _context.Dispose(); } catch { }
            // Set after the first call, whatever the disposing value was.
            disposed = true;
        }
        public void Dispose()
        {
            Dispose(true);
            // Tells the garbage collector that this object needs no finalization.
            GC.SuppressFinalize(this);
        }
    }
}
