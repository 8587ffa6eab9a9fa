namespace ArayanNumara
{
    /// <summary>
    /// Komut satırı parametreleri.
    /// </summary>
    public class Baslangic
    {
        /// <summary>
        /// These are plain fields. An option that is not given leaves false, null or zero.
        /// </summary>
        public bool Demo;
        /// <summary>Demodan zorla cikar: "calisiyor" veya "kapali"</summary>
        public string ZorlaDurum;
        /// <summary>Hedef kontrol uyari penceresi gosterilmez</summary>
        public bool UyariYok;
        /// <summary>On-tanimli CallerId sinif adi</summary>
        public string SurucuClsid;
        /// <summary>COM'suz tam zincir sinamasi</summary>
        public bool SahteArama;
        public int Genislik;
        public int Yukseklik;
        /// <summary>Uygulamanın tek kablo kaydı (cihaz + DLL): "bagla" / "coz" / boş (yalnız göster)</summary>
        public string KabloKayit;
    }
}
