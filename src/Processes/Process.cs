namespace TelbeNia.Processes
{
    /// <summary>
    /// Base dos processos: guarda os logins lidos do app.config, carregados uma vez antes da
    /// primeira ligacao.
    /// </summary>
    public class Process
    {
        /// <summary>Logins operacional e de reporting.</summary>
        protected static readonly Utils.LocationManager LocationManager = carregar();

        private static Utils.LocationManager carregar()
        {
            Utils.LocationManager locationManager = new Utils.LocationManager();
            locationManager.load();
            return locationManager;
        }
    }
}
