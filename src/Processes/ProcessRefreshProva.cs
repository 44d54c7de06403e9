using System;
using System.Data.SqlClient;

namespace TelbeNia.Processes
{
    /// <summary>
    /// Busca na base operacional a prova e a etapa em curso.
    /// </summary>
    public class ProcessRefreshProva : Process
    {
        /// <summary>
        /// Gives the stage whose start and end hold the current time, with its race. With none
        /// under way it returns false, ids 0 and empty names.
        /// </summary>
        public bool refresh(out string prova, out string etapa, out int provaID, out int etapaID)
        {
            prova = string.Empty;
            etapa = string.Empty;
            provaID = 0;
            etapaID = 0;

            string connectionString = "Server={0};Database={1};uid={2};pwd={3};";
            SqlConnection con = new SqlConnection(String.Format(connectionString, LocationManager.ServiceName, LocationManager.DB, LocationManager.User, LocationManager.Pass));
            con.Open();
            string sql = "select p.provaid, p.nome, e.etapaid, e.nome from [CynoTro].[dbo].prova p " +
                         " inner join [CynoTro].[dbo].etapa e on e.provaid = p.provaid " +
                         " where e.inicio <= @agora and e.fim >= @agora";
            SqlCommand com = new SqlCommand(sql, con);
            com.Parameters.AddWithValue("@agora", DateTime.Now);
            SqlDataReader rs = com.ExecuteReader();
            bool ret = rs.Read();
            if (ret)
            {
                provaID = rs.GetInt32(0);
                prova = rs.GetString(1);
                etapaID = rs.GetInt32(2);
                etapa = rs.GetString(3);
            }
            rs.Close();
            con.Close();
            return ret;
        }
    }
}
