using System.Data.SqlClient;
using System.Data;

namespace TelbeNia
{
    /// <summary>
    /// ProcessP5 class.
    /// </summary>
    public class ProcessP5 : Processes.Process
    {
        /// <summary>
        /// Run the process.
        /// </summary>
        /// <param name="provaID">Prova ID.</param>
        /// <param name="etapaID">Etapa ID.</param>
        public void run(int provaID, int etapaID)
        {
            string connString = @"Server={0};Database={1};uid={2};pwd={3};";
            // Unlike ProcP2 to ProcP4, this connects straight to the operational database with the
            // operational login.
            using (SqlConnection conn = new SqlConnection(string.Format(connString,
                LocationManager.ServiceName,
                LocationManager.DB,
                LocationManager.User,
                LocationManager.Pass)))
            {
                conn.Open();

                // The procedure here is named P5, not ProcP5.
                SqlCommand cmd = new SqlCommand("P5", conn);
                cmd.CommandTimeout = Processes.DBConstants.Timeout;
                cmd.CommandType = CommandType.StoredProcedure;
                // No @cnnStr is sent, since the procedure already runs on the operational side.
                cmd.Parameters.AddWithValue("@provaID", provaID.ToString());
                cmd.Parameters.AddWithValue("@etapaID", etapaID.ToString());
            
                // If this throws, the using block still closes the connection.
                cmd.ExecuteNonQuery();

                conn.Close();
            }
        }
    }
}
