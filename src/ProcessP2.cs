/*
 * Calls stored procedure ProcP2 on a database reached through the LocationManager SR settings. It
 * passes the prova and etapa IDs plus @cnnStr, a connection string built from the non-SR settings
 * with the same template.
 */
using System.Data.SqlClient;
using System.Data;

namespace TelbeNia
{
    /// <summary>
    /// ProcessP2 class.
    /// </summary>
    public class ProcessP2 : Processes.Process
    {
        /// <summary>
        /// Run the process.
        /// </summary>
        /// <param name="provaID">Prova ID.</param>
        /// <param name="etapaID">Etapa ID.</param>
        public void run(int provaID, int etapaID)
        {
            // The template is formatted twice: once with the SR values to open the connection, and
            // once with the other values for the @cnnStr parameter.
            string connString = @"Server={0};Database={1};uid={2};pwd={3};";

            using (SqlConnection conn = new SqlConnection(string.Format(connString,
                LocationManager.SRServiceName,
                LocationManager.SRDB,
                LocationManager.SRUser,
                LocationManager.SRPass)))
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand("ProcP2", conn);
                cmd.CommandTimeout = Processes.DBConstants.Timeout;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@cnnStr", string.Format(connString, 
                    LocationManager.ServiceName,
                    LocationManager.DB,
                    LocationManager.User,
                    LocationManager.Pass));
                // The IDs are sent as strings, so AddWithValue types these parameters as text
                // rather than int.
                cmd.Parameters.AddWithValue("@provaID", provaID.ToString());
                cmd.Parameters.AddWithValue("@etapaID", etapaID.ToString());

                // If this throws, the using block still closes the connection.
                cmd.ExecuteNonQuery();

                conn.Close();
            }
        }
    }
}
