/*
 * Checks that ProcessLive.runConcorrente uploads to FTP a competitors' KML with one Placemark per
 * competitor. Each Placemark is named by the competitor's number and holds "lon,lat,0.0"
 * coordinates. The test also checks how the two filter flags change which fixes and which
 * competitors appear.
 */
using System.Linq;
using TelbeNia.Processes;
using TelbeNia.Properties;
using Xunit;

namespace TelbeNia.Tests
{
    /// <summary>The filters of the competitors' KML: fixes without GPS, and only those racing.</summary>
    public class ConcorrentesTests
    {
        [Theory]
        [InlineData(false, false, "101:-8.61,41.15,0.0 102:-8.63,41.17,0.0")]
        [InlineData(true, false, "101:-8.62,41.16,0.0 102:-8.63,41.17,0.0")]
        [InlineData(false, true, "101:-8.61,41.15,0.0")]
        public void FixesSemGPSEParticipacoesForaDeProva(bool incluirPosicoesSemGPS, bool apenasEmProva, string esperado)
        {
            Ambiente.ProvaEmCurso();
            Ambiente.Executar("insert into participacaoProva values (1, 101, null, 2), (1, 102, null, 1)");
            Ambiente.Executar("insert into rotasms values (1, 101, 1, 501, 10, @p0, 41.15, -8.61, 80, 90, 120, 8, 0, 0, null, null, null), " +
                              "(2, 101, 1, 501, 10, @p1, 41.16, -8.62, 95, 85, 121, 2, 0, 0, null, null, null), " +
                              "(3, 102, 1, 502, 10, @p1, 41.17, -8.63, 0, 0, 118, 7, 0, 0, null, null, null)",
                              Ambiente.Agora.AddMinutes(-15), Ambiente.Agora.AddMinutes(-10));
            // Novo prefixes a fresh GUID, so each run downloads its own upload and never a file
            // left by another case.
            string nome = Ambiente.Novo("concorrentes.kml"), erro;

            new ProcessLive().runConcorrente("Rally", "Etapa", 1, 10, "anonymous", "anonymous", null, null,
                Ambiente.Ftp + nome, Settings.Default.Endereco_TMP + nome, nome, out erro, incluirPosicoesSemGPS, apenasEmProva);

            // An empty erro is the success case; the KML is then downloaded and each Placemark is
            // turned into "name:coordinates", joined by spaces.
            Assert.Equal("", erro);
            Assert.Equal(esperado, string.Join(" ", Ambiente.Elementos(Ambiente.Kml(nome), "Placemark").Select(
                v => Ambiente.Elementos(v, "name")[0].Value + ":" + Ambiente.Elementos(v, "coordinates")[0].Value)));
        }
    }
}
