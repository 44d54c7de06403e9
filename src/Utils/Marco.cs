/*
 * Holds one map point: its latitude and longitude, a text label and an image group number. It is a
 * plain property bag that never validates or converts its values.
 */
using System;

namespace TelbeNia.Utils
{
    public class Marco
    {
        private double latitude;
        private double longitude;
        /// <summary>
        /// An integer group number for the point's image, stored and returned unchanged.
        /// </summary>
        private int grupoImagem;
        private String label;

        #region Properties
        public double Latitude
        {
            get { return latitude; }
            set { latitude = value; }
        }
        public double Longitude
        {
            get { return longitude; }
            set { longitude = value; }
        }
        public String Label
        {
            get { return label; }
            set { label = value; }
        }
        public int GrupoImagem
        {
            get { return grupoImagem; }
            set { grupoImagem = value; }
        }
        #endregion
    }
}
