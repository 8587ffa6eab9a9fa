namespace ArayanNumara
{
    /// <summary>
    /// Ürün adını, modelini ve sürümünü tek yerde tutar.
    /// </summary>
    internal static class Marka
    {
        public const string Urun = "Arayan Numara";
        public const string Model = "P890N";
        public const string Firma = "brilerix.com";
        public const string Surum = "1.4.1";

        /// <summary>
        /// Two spaces on each side of the middle dot separate product and model.
        /// </summary>
        public static string Baslik => Urun + "  ·  " + Model;
    }
}
