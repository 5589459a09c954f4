/*
 * Returns the DataSource of a SQL Server connection string, so Server=db01;Database=x gives db01.
 * A malformed string makes the builder throw.
 */
using System.Data.SqlClient;

namespace PrisaZa.BriteFen.Configurations
{
    public static class Extensions
    {
        public static string GetServerFromConnectionString(string connectionString)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            if (builder != null)
            {
                return builder.DataSource;
            }

            return null;
        }
    }
}
