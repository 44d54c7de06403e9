using System;

namespace TelbeNia
{
    /// <summary>Classe de cusomizaco de EventArgs.</summary>
    public class CustomEventArgs : EventArgs
    {
        private string message = string.Empty;

        /// <summary>Constructor.</summary>
        /// <param name="m">Mensagem.</param>
        public CustomEventArgs(string m)
        {
            // Message is stored as given; a null argument replaces the empty default.
            message = m;
        }

        /// <summary>Retorna Message</summary>
        /// <returns>string</returns>
        public string Message()
        {
            return this.message;
        }
    }
}
