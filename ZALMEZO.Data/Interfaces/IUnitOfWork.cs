/*
 * Bundles eleven repository properties and an async commit that returns an int behind one
 * disposable object. Callers reach every repository listed and commit through a single instance,
 * which they must dispose.
 */
namespace ZALMEZO.Data.Interfaces;

public interface IUnitOfWork : IDisposable
{
    Task<int> CommitChangesAsync();
    ILogsRepository LogsRepository { get; }
    IDomainRepository DomainRepository { get; }
    IRolesMapRepository RolesMapRepository { get; }
    IRolesRepository RolesRepository { get; }
    IUserRepository UserRepository { get; }
    ISettingsRepository SettingsRepository { get; }
    ISmsPassRepository SmsPassRepository { get; }
    IFastReportReportsitory FastReportReportsitory { get; }
    IEventLogsRepository EventLogsRepository { get; }
    ILookupsRepository LookupsRepository { get; }
    IReleaseNotesRepository ReleaseNotesRepository { get; }
}
