using ZENRILIO.Entities.ZALMEZO;
using System.Data.Entity; 

namespace ZENRILIO.DbContexts {
  public class ZALMEZODbContext : DbContext {
    public ZALMEZODbContext ( string conStr ) {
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

    public DbSet<t_Domains> t_Domains { get; set; }

    public DbSet<t_RolesMap> t_RolesMap { get; set; }

    public DbSet<t_Settings> t_Settings { get; set; }

    public DbSet<t_Users> t_Users { get; set; }
  }
}
