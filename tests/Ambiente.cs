using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml.Linq;
using TelbeNia.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelbeNia.Tests
{
    /// <summary>
    /// What the tests reach: the SQL Server stand-in and vsftpd that .ci/run starts
    /// (scripts/services.sh), and the rows each test loads.
    /// </summary>
    public static class Ambiente
    {
        public const string Ftp = "ftp://127.0.0.1:2121/upload/";
        // Whole minutes, so that the times read back are the ones written.
        public static readonly DateTime Agora = DateTime.Today.AddMinutes((int)DateTime.Now.TimeOfDay.TotalMinutes);

        public static string Operacional
        {
            get
            {
                return string.Format("Server={0};Database={1};uid={2};pwd={3};", ConfigurationManager.AppSettings["service"],
                    ConfigurationManager.AppSettings["db"], ConfigurationManager.AppSettings["user"], ConfigurationManager.AppSettings["pass"]);
            }
        }

        /// <summary>Runs SQL on the operational database; values bind to @p0, @p1...</summary>
        public static void Executar(string sql, params object[] valores)
        {
            using (SqlConnection con = new SqlConnection(Operacional))
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(sql, con);
                for (int i = 0; i < valores.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, valores[i] ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Empties the tables and loads race 1 (gmt 1) with stage 10 under way, between a stage
        /// that has ended and one still to come.
        /// </summary>
        public static void ProvaEmCurso()
        {
            Executar("delete from prova; delete from etapa; delete from RotaMain; delete from marco; delete from pessoa; " +
                     "delete from participacaoProva; delete from rotasms; delete from chamadas");
            Executar("insert into prova values (1, 'Rally', 1)");
            Executar("insert into etapa values (9, 1, 'Etapa passada', @p0, @p1), (10, 1, 'Etapa', @p2, @p3), (11, 1, 'Etapa futura', @p4, @p5)",
                Agora.AddHours(-5), Agora.AddHours(-3), Agora.AddHours(-1), Agora.AddHours(1), Agora.AddHours(3), Agora.AddHours(5));
            Settings.Default.Endereco_FTP = Ftp;
            Settings.Default.Endereco_TMP = Path.Combine(Path.GetTempPath(), "telbenia-tests") + "/";
            Settings.Default.Username_ftp = "anonymous";
            Settings.Default.Password_ftp = "anonymous";
            Directory.CreateDirectory(Settings.Default.Endereco_TMP);
        }

        /// <summary>The parameters of the last call to a procedure, and its database under "bd".</summary>
        public static Dictionary<string, string> UltimaChamada(string procedimento)
        {
            Dictionary<string, string> chamada = new Dictionary<string, string>();
            using (SqlConnection con = new SqlConnection(Operacional))
            {
                con.Open();
                SqlCommand cmd = new SqlCommand("select bd, parametro, valor from chamadas where chamada = " +
                    "(select max(chamada) from chamadas where procedimento = @p0)", con);
                cmd.Parameters.AddWithValue("@p0", procedimento);
                SqlDataReader rs = cmd.ExecuteReader();
                while (rs.Read())
                {
                    chamada["bd"] = rs.GetString(0);
                    if (!rs.IsDBNull(1))
                        chamada[rs.GetString(1)] = rs.GetString(2);
                }
            }
            return chamada;
        }

        public static int Chamadas(string procedimento)
        {
            using (SqlConnection con = new SqlConnection(Operacional))
            {
                con.Open();
                SqlCommand cmd = new SqlCommand("select count(distinct chamada) from chamadas where procedimento = @p0", con);
                cmd.Parameters.AddWithValue("@p0", procedimento);
                return (int)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Starts a worker as the main form does, waits for the messages of its first passes, and
        /// stops it.
        /// </summary>
        public static List<string> Passagens(SRSyncProcess sync, SRSyncProcess.Process processo, int passagens,
                                             string kml = "data.kml", string kmlConcorrentes = "concorrentes.kml")
        {
            BlockingCollection<string> mensagens = new BlockingCollection<string>();
            sync.ChangeGprs += (s, ca) => mensagens.Add(ca.Message());
            sync.ChangeSafetyGprs += (s, ca) => mensagens.Add(ca.Message());
            sync.ChangeSafetyGprsCmd += (s, ca) => mensagens.Add(ca.Message());
            sync.ChangeP5 += (s, ca) => mensagens.Add(ca.Message());
            sync.ChangeLive += (s, ca) => mensagens.Add(ca.Message());
            sync.ChangeLiveConcorrente += (s, ca) => mensagens.Add(ca.Message());
            if (processo == SRSyncProcess.Process.Live || processo == SRSyncProcess.Process.LiveConcorrentes)
                Assert.True(sync.start(processo, 1, kml, kmlConcorrentes));
            else
                Assert.True(sync.start(processo, 1));
            List<string> recebidas = new List<string>();
            string mensagem;
            while (recebidas.Count < passagens && mensagens.TryTake(out mensagem, 30000))
                recebidas.Add(mensagem);
            Assert.True(sync.stop(processo));
            Assert.Equal(passagens, recebidas.Count);
            return recebidas;
        }

        /// <summary>The connections to the SQL Server stand-in still in use: idle pooled ones are closed first.</summary>
        public static int Ligacoes()
        {
            SqlConnection.ClearAllPools();
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Count(c => c.RemoteEndPoint.Port == 14330 && c.State == TcpState.Established);
        }

        /// <summary>Downloads an uploaded KML from the FTP server.</summary>
        public static XDocument Kml(string nome)
        {
            WebClient cliente = new WebClient { Credentials = new NetworkCredential("anonymous", "anonymous") };
            return XDocument.Load(new MemoryStream(cliente.DownloadData(Ftp + nome)));
        }

        public static List<XElement> Elementos(XContainer kml, string nome)
        {
            return kml.Descendants().Where(e => e.Name.LocalName == nome).ToList();
        }

        public static string Novo(string nome)
        {
            return Guid.NewGuid().ToString("N") + "-" + nome;
        }
    }
}
