/*
 * Exposes one process-wide database timeout value through a static class.
 */
using System.Data.SqlClient;

namespace TelbeNia.Processes
{
    public static class DBConstants
    {
        /// <summary>
        /// Not readonly, so any caller can change it for everyone.
        /// </summary>
        public static int Timeout = 1200;
    }
}
