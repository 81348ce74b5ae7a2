/*
 * Defines the Entity Framework Core context through which the data layer queries and saves domain
 * entities, with one DbSet property per table; the provider and connection come from the options
 * given to the constructor.
 */
using ZALMEZO.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace ZALMEZO.Data.Context
{
    /// <summary>
    /// Holds the twelve tables, one DbSet each. Connection settings arrive through the injected
    /// options.
    /// </summary>
    public class AppDbContext : DbContext
    {
        /// <summary>
        /// The options go straight to the base context, which uses them to pick the provider and
        /// connection.
        /// </summary>
        public AppDbContext(DbContextOptions<AppDbContext> options) : base(options)
        {
        }

        /// <summary>
        /// By EF Core convention, unless mapping says otherwise, each DbSet name becomes its table
        /// name.
        /// </summary>
        public DbSet<t_Logs> t_Logs { get; set; }

        public DbSet<t_Roles> t_Roles { get; set; }

        public DbSet<t_Domains> t_Domains { get; set; }

        public DbSet<t_RolesMap> t_RolesMap { get; set; }

        public DbSet<t_Users> t_Users { get; set; }

        public DbSet<t_Settings> t_Settings { get; set; }

        public DbSet<t_SmsPass> t_SmsPass { get; set; }

        public DbSet<t_ReportLookup> t_ReportLookup { get; set; }

        public DbSet<t_ReportFiles> t_ReportFiles { get; set; }

        public DbSet<t_Lookups> t_Lookups { get; set; }

        public DbSet<t_EventLogs> t_EventLogs { get; set; }

        public DbSet<t_ReleaseNotes> t_ReleaseNotes { get; set; }

        public DbSet<t_Groups> t_Groups { get; set; }
    }
}
