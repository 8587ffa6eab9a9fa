namespace ArayanNumara
{
    /// <summary>Cihazın seri imzası için Dogrulama.CihazKarar'ın kararı.</summary>
    public enum CihazImza
    {
        Gecerli,
        ImzasizListede,
        ImzasizListedeDegil,
        Gecersiz,
        BilinmeyenAnahtar,
        TestAnahtari,
        BicimHatasi,
        IptalEdildi,
        SeriBicimDisi,
        IstekBasarisiz,
        DenetimHatasi,
    }

    /// <summary>Cihazın 5 numaralı dizesinin biçimi (Dogrulama.Dize5Coz).</summary>
    public enum Dize5Durum
    {
        Imzasiz,
        Bozuk,
        BicimHatasi,
        Imzali,
    }

    /// <summary>İmzalı dosya listesinin (butunluk.imz) denetim sonucu.</summary>
    public enum ListeDurum
    {
        Gecerli,
        BicimHatasi,
        TurRed,
        TestRed,
        AnahtarYok,
        ImzaGecersiz,
        DenetimHatasi,
    }
}
