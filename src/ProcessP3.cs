using System.Data.SqlClient;
using System.Data;

namespace TelbeNia
{
    /// <summary>
    /// ProcessP3 class.
    /// </summary>
    public class ProcessP3 : Processes.Process
    {
        /// <summary>
        /// Run the process.
        /// </summary>
        /// <param name="provaID">Prova ID.</param>
        public void run(int provaID)
        {
            string connString = @"Server={0};Database={1};uid={2};pwd={3};";

            using (SqlConnection conn = new SqlConnection(string.Format(connString,
                LocationManager.SRServiceName,
                LocationManager.SRDB,
                LocationManager.SRUser,
                LocationManager.SRPass)))
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand("ProcP3", conn);
                cmd.CommandTimeout = Processes.DBConstants.Timeout;
                // The ID is passed in its string form, so the parameter is typed as text.
                cmd.Parameters.AddWithValue("@provaID", provaID.ToString());
                cmd.Parameters.AddWithValue("@cnnStr", string.Format(connString,
                    LocationManager.ServiceName,
                    LocationManager.DB,
                    LocationManager.User,
                    LocationManager.Pass));
                // CommandType is set after the parameters are added; the order does not matter as
                // long as it is set before ExecuteNonQuery.
                cmd.CommandType = CommandType.StoredProcedure;

                // If this throws, the using block still closes the connection.
                cmd.ExecuteNonQuery();

                conn.Close();
            }
        }
    }
}
