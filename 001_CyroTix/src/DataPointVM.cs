/*
 * Builds two fixed, twelve-entry series of labelled values in the constructor and exposes them as
 * settable lists. Both series carry the same label sequence, so entries at the same index belong
 * together.
 */
using System.Collections.Generic;

namespace CyroTix
{
    /// <summary>
    /// Pairs a short text label, Mes, with a double, Valor; neither property is validated.
    /// </summary>
    public class DataPoint
    {
        public string Mes { get; set; }
        public double Valor { get; set; }
    }
    public class DataPointVM
    {
        /// <summary>
        /// Filled by the constructor, but its setter lets callers swap in a list of any length.
        /// </summary>
        public List<DataPoint> Data { get; set; }
        public List<DataPoint> Data2 { get; set; }
        public DataPointVM()
        {
            // Labels repeat here (J three times, M and A twice), so Mes cannot identify a point on
            // its own; only list position tells entries apart.
            Data = new List<DataPoint>
            {
                new DataPoint() {Mes="J" , Valor = 180},
                new DataPoint() {Mes="F" , Valor = 170},
                new DataPoint() {Mes="M" , Valor = 170},
                new DataPoint() {Mes="A" , Valor = 182},
                new DataPoint() {Mes="M" , Valor = 180},
                new DataPoint() {Mes="J" , Valor = 150},
                new DataPoint() {Mes="J" , Valor = 100},
                new DataPoint() {Mes="A" , Valor = 182},
                new DataPoint() {Mes="S" , Valor = 170},
                new DataPoint() {Mes="O" , Valor = 190},
                new DataPoint() {Mes="N" , Valor = 182},
                new DataPoint() {Mes="D" , Valor = 170},
            };
            // Uses the same labels in the same order as Data, so points pair by index; for
            // example, index 0 is 180 in Data and 130 in Data2.
            Data2 = new List<DataPoint>()
            {
                new DataPoint {Mes = "J", Valor = 130},
                new DataPoint {Mes = "F", Valor = 190},
                new DataPoint {Mes = "M", Valor = 170},
                new DataPoint {Mes = "A", Valor = 182},
                new DataPoint {Mes = "M", Valor = 170},
                new DataPoint {Mes = "J", Valor = 160},
                new DataPoint {Mes = "J", Valor = 120},
                new DataPoint {Mes = "A", Valor = 162},
                new DataPoint {Mes = "S", Valor = 150},
                new DataPoint {Mes = "O", Valor = 195},
                new DataPoint {Mes = "N", Valor = 182},
                new DataPoint {Mes = "D", Valor = 160},
            };
        }
    }

}
