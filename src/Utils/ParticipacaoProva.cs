using System;

namespace TelbeNia.Utils
{
    /// <summary>
    /// Object to represent a participacao de prova executada.
    /// </summary>
    public class ParticipacaoProva
    {
        /// <summary>id</summary>
        public int id;
        /// <summary>veiculoID</summary>
        public int veiculoID;
        /// <summary>provaID</summary>
        public int provaID;
        /// <summary>safetyboxID</summary>
        public int safetyboxID;
        /// <summary>Nome do piloto</summary>
        public String pilotoNome;
        /// <summary>etapaID</summary>
        public int etapaID;
        /// <summary>data</summary>
        public DateTime data;
        /// <summary>latitude</summary>
        public double latitude;
        /// <summary>longitude</summary>
        public double longitude;
        /// <summary>velocidade</summary>
        public int velocidade;
        /// <summary>rumo</summary>
        public int rumo;
        /// <summary>altitude</summary>
        public int altitude;
        /// <summary>satelites</summary>
        public int satelites;
        /// <summary>inputs</summary>
        public int inputs;
        /// <summary>outputs</summary>
        public int outputs;   
    }
}
