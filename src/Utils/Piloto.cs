using System;

namespace TelbeNia.Utils
{
    /// <summary>
    /// Class representing the Piloto
    /// </summary>
    public class Piloto
    {
        /// <summary>
        /// Veiculo and nome are kept exactly as passed; no check is made on either.
        /// </summary>
        private Int32 veiculo;
        private String nome;

        /// <summary>
        /// Gets and Sets the Property Veiculo
        /// </summary>        
        public Int32 Veiculo
        {
            get { return this.veiculo; }
            set { this.veiculo = value; }
        }

        /// <summary>
        /// Gets and Sets the Property Nome
        /// </summary>       
        public String Nome
        {
            get { return this.nome; }
            set { this.nome = value; }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="veiculo">Veiculo.</param>
        /// <param name="nome">Nome.</param>
        public Piloto(Int32 veiculo, String nome)
        {
            // A null nome is stored as given, so readers of Nome must allow for null.
            this.veiculo = veiculo;
            this.nome = nome;

        }
    }
}
