using ZENRILIO.Entities.SSPR;
using System.Data.Entity;

namespace ZENRILIO.DbContexts {
  public class SSPRDbContext : DbContext {
    public SSPRDbContext ( string conStr ) {
      //  Set connection string. 
      Database.Connection.ConnectionString = conStr;

      //  Test connection to get immediate error. Developer can catch and handle error.
      try {
        // Opening here makes a bad connection string throw from the constructor instead of on the
        // first query.
        Database.Connection.Open ();
      }
      catch {
        throw;
      }
      // Closed again so the context does not hold an open connection between queries.
      Database.Connection.Close ();
    }


    #region Properties a Code-First C# class for Local DB
    /// <summary>
    /// Entity classes here have no t_ prefix, but the set properties keep the same t_ names as the
    /// other contexts.
    /// </summary>
    public DbSet<Domains> t_Domains { get; set; }

    public DbSet<Settings> t_Settings { get; set; }

    public DbSet<Users> t_Users { get; set; }

    public DbSet<RolesMap> t_RolesMap { get; set; }
    #endregion Properties a Code-First C# class for Local DB
  }
}
