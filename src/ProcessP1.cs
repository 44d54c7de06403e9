using System.Data.SqlClient;
using System.Data;

namespace TelbeNia
{
    /// <summary>
    /// ProcessP1 class.
    /// </summary>
    public class ProcessP1 : Processes.Process
    {
        /// <summary>
        /// Run the process.
        /// </summary>
        public void run()
        {
            // The placeholders are filled in the order server, database, user, password.
            string connString = @"Server={0};Database={1};uid={2};pwd={3};";
            using (SqlConnection conn = new SqlConnection(string.Format(connString,
                LocationManager.SRServiceName,
                LocationManager.SRDB,
                LocationManager.SRUser,
                LocationManager.SRPass)))
            {
                // If Open or ExecuteNonQuery throws, the using block still closes the connection.
                conn.Open();

                SqlCommand cmd = new SqlCommand("ProcP1", conn);
                cmd.CommandTimeout = Processes.DBConstants.Timeout;
                cmd.CommandType = CommandType.StoredProcedure;
                // ProcP1 takes no parameters and runs against the reporting database.
                cmd.ExecuteNonQuery();

                conn.Close();
            }
        }
    }
}
