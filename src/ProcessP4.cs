/*
 * Works the same way as ProcessP2 but calls ProcP4. It opens the SR-settings connection and adds
 * an @cnnStr formatted from the non-SR settings. It also adds the prova and etapa IDs as strings,
 * then runs the procedure once without reading any results.
 */
using System.Data.SqlClient;
using System.Data;

namespace TelbeNia
{
    /// <summary>
    /// ProcessP4 class.
    /// </summary>
    public class ProcessP4 : Processes.Process
    {
        /// <summary>
        /// Run the process.
        /// </summary>
        /// <param name="provaID">Prova ID.</param>
        /// <param name="etapaID">Etapa ID.</param>
        public void run(int provaID, int etapaID)
        {
            string connString = @"Server={0};Database={1};uid={2};pwd={3};";

            using (SqlConnection conn = new SqlConnection(string.Format(connString,
                LocationManager.SRServiceName,
                LocationManager.SRDB,
                LocationManager.SRUser,
                LocationManager.SRPass)))
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand("ProcP4", conn);
                // The timeout comes from the shared Processes.DBConstants, so changing that
                // constant changes it for the other Process classes here as well.
                cmd.CommandTimeout = Processes.DBConstants.Timeout;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@cnnStr", string.Format(connString,
                    LocationManager.ServiceName,
                    LocationManager.DB,
                    LocationManager.User,
                    LocationManager.Pass));
                cmd.Parameters.AddWithValue("@provaID", provaID.ToString());
                cmd.Parameters.AddWithValue("@etapaID", etapaID.ToString());

                // If this throws, the using block still closes the connection.
                cmd.ExecuteNonQuery();

                // Dispose at the end of the using block also closes the connection, so this call
                // only releases it a little earlier.
                conn.Close();
            }
        }
    }
}
