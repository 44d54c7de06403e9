using System;

namespace TelbeNia.Utils
{
    /// <summary>
    /// Class representing the Rota
    /// </summary>
    public class Rota
    {
        /// <summary>Prova ID.</summary>
        protected Int32 pProvaID;

        /// <summary>Etapa ID.</summary>
        protected Int32 pEtapaID;

        /// <summary>Posicao ID.</summary>
        protected Int32 pPosicaoID;

        /// <summary>Data.</summary>
        protected DateTime pData;

        /// <summary>Longitude.</summary>
        protected Double pLongitude;

        /// <summary>Latitude.</summary>
        protected Double pLatitude;

        /// <summary>Velocidade Levantemento.</summary>
        protected Int32 pVelocidadeLevantamento;

        /// <summary>Sensores.</summary>
        protected Int32 pSensores;

        /// <summary>Rumo.</summary>
        protected Int32 pRumo;

        /// <summary>Cobertura.</summary>
        protected Boolean pCobertura;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="provaID">ID da prova da Rota</param>
        /// <param name="posicaoID">ID da posição</param>
        /// <param name="data">Data instante da leitura</param>
        /// <param name="longitude">Longitude do carro</param>
        /// <param name="latitude">Latitude do carro</param>
        /// <param name="velocidadeLevantamento">Velocidade do carro</param>
        /// <param name="sensores">sensores</param>
        /// <param name="rumo">rumo</param>
        /// <param name="etapaID">etapaID</param>
        /// <param name="cobertura">cobertura do carro</param>
        public Rota(Int32 provaID, Int32 posicaoID, DateTime data, Double longitude,
            Double latitude, Int32 velocidadeLevantamento, Int32 sensores, Int32 rumo,
            Int32 etapaID, Boolean cobertura)
        {
            // Arguments arrive in a different order from the fields: posicaoID comes second,
            // etapaID ninth, and longitude comes before latitude.
            this.pProvaID = provaID;
            this.pPosicaoID = posicaoID;
            this.pData = data;
            // Longitude and latitude are both doubles next to each other in the parameter list, so
            // swapping them at a call site still compiles.
            this.pLongitude = longitude;
            this.pLatitude = latitude;
            this.pVelocidadeLevantamento = velocidadeLevantamento;
            // Sensores is a plain integer; no meaning of its bits is set here.
            this.pSensores = sensores;
            this.pRumo = rumo;
            // EtapaID is set last even though it is declared second.
            this.pEtapaID = etapaID;
            // Every property also has a setter, so any value set here can be changed after
            // construction.
            this.pCobertura = cobertura;
        }

        /// <summary>Prova ID.</summary>
        /// <value>Prova ID.</value>
        public Int32 ProvaID
        {
            get { return this.pProvaID; }
            set { this.pProvaID = value; }
        }

        /// <summary>Etapa ID.</summary>
        /// <value>Etapa ID.</value>
        public Int32 EtapaID
        {
            get { return this.pEtapaID; }
            set { this.pEtapaID = value; }
        }

        /// <summary>Posicao ID.</summary>
        /// <value>PosicaoID.</value>
        public Int32 PosicaoID
        {
            get { return this.pPosicaoID; }
            set { this.pPosicaoID = value; }
        }

        /// <summary>Data.</summary>
        /// <value>Data.</value>
        public DateTime Data
        {
            get { return this.pData; }
            set { this.pData = value; }
        }

        /// <summary>Longitude.</summary>
        /// <value>Longitude.</value>
        public Double Longitude
        {
            get { return this.pLongitude; }
            set { this.pLongitude = value; }
        }

        /// <summary>Latitude.</summary>
        /// <value>Latitude.</value>
        public Double Latitude
        {
            get { return this.pLatitude; }
            set { this.pLatitude = value; }
        }

        /// <summary>Velocidade Levemtamento.</summary>
        /// <value>Velocidade Levemtamento.</value>
        public Int32 VelocidadeLevantamento
        {
            get { return this.pVelocidadeLevantamento; }
            set { this.pVelocidadeLevantamento = value; }
        }

        /// <summary>Sensores.</summary>
        /// <value>Sensores.</value>
        public Int32 Sensores
        {
            get { return this.pSensores; }
            set { this.pSensores = value; }
        }

        /// <summary>Rumo.</summary>
        /// <value>Rumo.</value>
        public Int32 Rumo
        {
            get { return this.pRumo; }
            set { this.pRumo = value; }
        }

        /// <summary>Cobertura.</summary>
        /// <value>Cobertura.</value>
        public Boolean Cobertura
        {
            get { return this.pCobertura; }
            set { this.pCobertura = value; }
        }
    }
}
