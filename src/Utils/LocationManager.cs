/*
 * Holds two sets of database settings, a main set and an SR set, which load() reads from the
 * application's appSettings. Until load() runs, every property returns an empty string. After it
 * runs, a key absent from the config yields null, because AppSettings returns null for missing
 * keys.
 */
using System.Configuration;

namespace TelbeNia.Utils
{
    /// <summary>
    /// LocationManager class.
    /// </summary>
    public class LocationManager
    {
        /// <summary>
        /// Main-set values, exposed read-only through ServiceName, User, Pass and DB.
        /// </summary>
        private string servicename = string.Empty;
        private string user = string.Empty;
        private string pass = string.Empty;
        private string db = string.Empty;

        /// <summary>
        /// SR-set values, exposed read-only through the SR-prefixed properties.
        /// </summary>
        private string srservicename = string.Empty;
        private string sruser = string.Empty;
        private string srpass = string.Empty;
        private string srdb = string.Empty;

        /// <summary>Nome do service.</summary>
        public string ServiceName { get { return this.servicename; } }

        /// <summary>Nome do utilizador.</summary>
        public string User { get { return this.user; } }

        /// <summary>Password.</summary>
        public string Pass { get { return this.pass; } }

        /// <summary>Database.</summary>
        public string DB { get { return this.db; } }

        /// <summary>Nome do service do sistema reporting.</summary>
        public string SRServiceName { get { return this.srservicename; } }

        /// <summary>Nome do utilizador do sistema reporting.</summary>
        public string SRUser { get { return this.sruser; } }

        /// <summary>Password.</summary>
        public string SRPass { get { return this.srpass; } }

        /// <summary>Database do sistema reporting.</summary>
        public string SRDB { get { return this.srdb; } }

        /// <summary>
        /// A partir do app.config, busca as informações necessárias.
        /// </summary>
        public void load()
        {
            // No key is validated, so an empty or absent value passes straight through to callers.
            this.servicename = ConfigurationManager.AppSettings["service"];
            this.user = ConfigurationManager.AppSettings["user"];
            this.pass = ConfigurationManager.AppSettings["pass"];
            this.db = ConfigurationManager.AppSettings["db"];

            // The SR keys use the same names with an sr prefix, for example srservice for
            // SRServiceName.
            this.srservicename = ConfigurationManager.AppSettings["srservice"];
            this.sruser = ConfigurationManager.AppSettings["sruser"];
            this.srpass = ConfigurationManager.AppSettings["srpass"];
            this.srdb = ConfigurationManager.AppSettings["srdb"];
        }
    }
}
