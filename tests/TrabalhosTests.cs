/*
 * These tests run each SRSyncProcess job the way the main form would. They check which stored
 * procedure each job calls, on which database and with which parameters, by reading the calls
 * Ambiente records. For the live jobs they also check the KML files written. Several tests call
 * refreshProva before the job, so rally 1 and stage 10 are current when the job reads their ids.
 * Ambiente.Passagens runs a job for the given number of passes and returns the message from each
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using TelbeNia.Processes;
using TelbeNia.Properties;
using Xunit;

namespace TelbeNia.Tests
{
    /// <summary>One test a job, through SRSyncProcess as the main form drives it.</summary>
    public class TrabalhosTests
    {
        /// <summary>
        /// xUnit creates a new instance of this class for every test, so each test gets its own
        /// SRSyncProcess and the constructor runs again before it.
        /// </summary>
        private readonly SRSyncProcess sync = new SRSyncProcess();

        public TrabalhosTests()
        {
            // The assertions below expect that after this call rally 1 is current and stage 10 is
            // its current stage.
            Ambiente.ProvaEmCurso();
        }

        [Fact]
        public void Gprs_ChamaProcP1NaBaseDeReportingAteAoStop()
        {
            string mensagem = Ambiente.Passagens(sync, SRSyncProcess.Process.GPRS, 1)[0];

            // The GPRS pass reports a timestamp, so Parse works as the assertion: it throws, and
            // fails the test, on any other message.
            DateTime.Parse(mensagem);
            Assert.Equal(ConfigurationManager.AppSettings["srdb"], Ambiente.UltimaChamada("ProcP1")["bd"]);
            // Passagens stops the job after one pass. A call count that stays the same over two
            // more seconds shows that no worker kept calling ProcP1.
            int chamadas = Ambiente.Chamadas("ProcP1");
            Thread.Sleep(2000);
            Assert.Equal(chamadas, Ambiente.Chamadas("ProcP1"));
        }

        [Fact]
        public void Gprs_StopEStartDuranteOIntervaloDeixamUmSoWorker()
        {
            // Starts at zero and is released once per ChangeGprs event, so each successful Wait
            // consumes exactly one pass.
            SemaphoreSlim passagens = new SemaphoreSlim(0);
            sync.ChangeGprs += (s, ca) => passagens.Release();
            Assert.True(sync.start(SRSyncProcess.Process.GPRS, 6));
            Assert.True(passagens.Wait(30000));
            // The first worker sleeps past stop's 5 second wait.
            Assert.True(sync.stop(SRSyncProcess.Process.GPRS));
            Assert.True(sync.start(SRSyncProcess.Process.GPRS, 6));
            Assert.True(passagens.Wait(30000));

            // A third pass within two seconds of the restart would mean the worker from before
            // stop was still running next to the new one.
            Assert.False(passagens.Wait(2000));
            Assert.True(sync.stop(SRSyncProcess.Process.GPRS));
        }

        [Fact]
        public void SafetyGprs_PassaLigacaoOperacionalEIdsDaEtapaEmCurso()
        {
            string prova, etapa;
            sync.refreshProva(out prova, out etapa);
            Ambiente.Passagens(sync, SRSyncProcess.Process.SafetyGprs, 1);

            Dictionary<string, string> chamada = Ambiente.UltimaChamada("ProcP2");
            Assert.Equal(ConfigurationManager.AppSettings["srdb"], chamada["bd"]);
            // cnnStr carries the operational connection string as a parameter, while the procedure
            // itself runs on the reporting database named by srdb.
            Assert.Equal(Ambiente.Operacional, chamada["@cnnStr"]);
            Assert.Equal("1", chamada["@provaID"]);
            Assert.Equal("10", chamada["@etapaID"]);
        }

        [Fact]
        public void SafetyGprsCmd_PassaProvaELigacaoOperacional()
        {
            string prova, etapa;
            sync.refreshProva(out prova, out etapa);
            Ambiente.Passagens(sync, SRSyncProcess.Process.SafetyGprsCmd, 1);

            Dictionary<string, string> chamada = Ambiente.UltimaChamada("ProcP3");
            Assert.Equal("1", chamada["@provaID"]);
            Assert.Equal(Ambiente.Operacional, chamada["@cnnStr"]);
        }

        [Fact]
        public void P5_ChamaP5NaBaseOperacional()
        {
            string prova, etapa;
            sync.refreshProva(out prova, out etapa);
            Ambiente.Passagens(sync, SRSyncProcess.Process.P5, 1);

            Dictionary<string, string> chamada = Ambiente.UltimaChamada("P5");
            Assert.Equal(ConfigurationManager.AppSettings["db"], chamada["bd"]);
            Assert.Equal("1", chamada["@provaID"]);
            Assert.Equal("10", chamada["@etapaID"]);
        }

        [Fact]
        public void Rotas_ChamaProcP4ERelataOFim()
        {
            string prova, etapa, fim = null;
            sync.refreshProva(out prova, out etapa);
            // The message is read straight after runImmediate returns. If ReportEnd_P4 fired later
            // on another thread, fim would still be null and Parse would throw.
            sync.ReportEnd_P4 += (s, ca) => fim = ca.Message();
            sync.runImmediate(SRSyncProcess.Process.SafetyGprsRotas);

            DateTime.Parse(fim);
            Dictionary<string, string> chamada = Ambiente.UltimaChamada("ProcP4");
            Assert.Equal(Ambiente.Operacional, chamada["@cnnStr"]);
            Assert.Equal("1", chamada["@provaID"]);
            Assert.Equal("10", chamada["@etapaID"]);
        }

        [Fact]
        public void Refresh_DaAEtapaEmCursoOuNenhuma()
        {
            string prova, etapa;
            Assert.True(sync.refreshProva(out prova, out etapa));
            Assert.Equal("Rally - [1]", prova);
            Assert.Equal("Etapa - [10]", etapa);

            // Removing stage 10 leaves no current stage, so refreshProva returns false and blanks
            // both labels.
            Ambiente.Executar("delete from etapa where etapaid = 10");
            Assert.False(sync.refreshProva(out prova, out etapa));
            Assert.Equal("", prova);
            Assert.Equal("", etapa);
        }

        [Fact]
        public void Live_PublicaARotaEOsMarcos()
        {
            // The rows for rally 1 come in order 2, 1, 3 and rally 2 adds one more. The LineString
            // checked below is sorted by that third column, giving -8.61, -8.62, -8.64, and leaves
            // rally 2 out.
            Ambiente.Executar("insert into RotaMain values (1, 10, 2, -8.62, 41.16), (1, 10, 1, -8.61, 41.15), (1, 10, 3, -8.64, 41.18), (2, 10, 1, 0, 0)");
            // The markers have types 3, 4, 3 and 5. Only Zona has a 1 in the last column, and it
            // is missing from both the names and the styles, which leaves one style per remaining
            // type.
            Ambiente.Executar("insert into marco values (1, 10, -8.61, 41.15, 'Partida', 3, 0), (1, 10, -8.63, 41.17, 'Zona', 4, 1), " +
                              "(1, 10, -8.64, 41.18, 'Chegada', 3, 0), (1, 10, -8.65, 41.19, 'Controlo', 5, 0)");
            string kml = Ambiente.Novo("data.kml"), concorrentes = Ambiente.Novo("concorrentes.kml");
            int ligacoes = Ambiente.Ligacoes();
            // Two passes are run, and the second pass's message must be a timestamp.
            List<string> mensagens = Ambiente.Passagens(sync, SRSyncProcess.Process.Live, 2, kml, concorrentes);

            DateTime.Parse(mensagens[1]);
            // An unchanged connection count shows that the job closed every connection it opened.
            Assert.Equal(ligacoes, Ambiente.Ligacoes());
            XDocument doc = Ambiente.Kml(kml);
            Assert.Equal("-8.61,41.15,0 -8.62,41.16,0 -8.64,41.18,0 ", Ambiente.Elementos(doc, "LineString")[0].Value);
            Assert.Equal(new[] { "Partida", "Chegada", "Controlo" },
                Ambiente.Elementos(Ambiente.Elementos(doc, "Folder")[1], "name").Skip(1).Select(e => e.Value));
            // The first Style is left out of the comparison. Each later Style is named marco_ plus
            // a marker type, and the two type 3 markers share marco_3.
            Assert.Equal(new[] { "marco_3", "marco_5" }, Ambiente.Elementos(doc, "Style").Skip(1).Select(e => (string)e.Attribute("id")));
            Assert.Equal(new[] { "map_3", "map_5" }, Ambiente.Elementos(doc, "StyleMap").Select(e => (string)e.Attribute("id")));
            // data.kml embeds the competitor file through a NetworkLink built from Path_root plus
            // that file's name.
            Assert.Equal(Settings.Default.Path_root + concorrentes, Ambiente.Elementos(Ambiente.Elementos(doc, "NetworkLink")[0], "href")[0].Value);
        }

        [Fact]
        public void LiveConcorrentes_PublicaAUltimaPosicaoDeCadaVeiculo()
        {
            DateTime fix = Ambiente.Agora.AddMinutes(-10);
            Ambiente.Executar("insert into pessoa values (7, 'Ana Silva')");
            Ambiente.Executar("insert into participacaoProva values (1, 101, 7, 2), (1, 102, null, 2)");
            // Vehicle 101 has two positions five minutes apart, and only the later one, at
            // -8.62,41.16, is published. Vehicle 102 has no person, so it shows N/A. Its row has
            // zeros in the two columns after longitude.
            Ambiente.Executar("insert into rotasms values (1, 101, 1, 501, 10, @p0, 41.15, -8.61, 80, 90, 120.5, 8, 0, 0, null, null, null), " +
                              "(2, 101, 1, 501, 10, @p1, 41.16, -8.62, 95, 85, 121.0, 9, 0, 0, null, null, null), " +
                              "(3, 102, 1, 502, 10, @p1, 41.17, -8.63, 0, 0, 118.0, 7, 0, 0, null, null, null)", fix.AddMinutes(-5), fix);
            string concorrentes = Ambiente.Novo("concorrentes.kml");
            int ligacoes = Ambiente.Ligacoes();
            Ambiente.Passagens(sync, SRSyncProcess.Process.LiveConcorrentes, 1, Ambiente.Novo("data.kml"), concorrentes);
            Assert.Equal(ligacoes, Ambiente.Ligacoes());

            List<XElement> veiculos = Ambiente.Elementos(Ambiente.Kml(concorrentes), "Placemark");
            Assert.Equal(new[] { "101", "102" }, veiculos.Select(v => Ambiente.Elementos(v, "name")[0].Value));
            Assert.Equal("-8.62,41.16,0.0", Ambiente.Elementos(veiculos[0], "coordinates")[0].Value);
            Assert.Contains("101 - Ana Silva", veiculos[0].Value);
            Assert.Contains("102 - N/A", veiculos[1].Value);
            // The time shown in the balloon is the stored fix plus one hour, in the default
            // DateTime text format.
            Assert.Contains("<b>Data</b>: " + fix.AddHours(1) + " ", veiculos[0].Value);
            // KML colours are aabbggrr, so 101 is drawn green and 102, below, red.
            Assert.Equal("ff00ff00", Ambiente.Elementos(veiculos[0], "color")[0].Value);
            Assert.Equal("ff0000ff", Ambiente.Elementos(veiculos[1], "color")[0].Value);
        }

        [Fact]
        public void LiveConcorrentes_UploadQueFalhaMostraOErroEmVezDaHora()
        {
            // An FTP folder that does not exist makes the upload fail. The pass then reports the
            // error text in place of the time.
            Settings.Default.Endereco_FTP = Ambiente.Ftp + "naoexiste/";
            string mensagem = Ambiente.Passagens(sync, SRSyncProcess.Process.LiveConcorrentes, 1,
                Ambiente.Novo("data.kml"), Ambiente.Novo("concorrentes.kml"))[0];

            DateTime data;
            Assert.False(DateTime.TryParse(mensagem, out data));
            Assert.NotEqual("", mensagem);
        }
    }
}
