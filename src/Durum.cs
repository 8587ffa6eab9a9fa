namespace ArayanNumara
{
    /// <summary>Ana pencerenin üst panelinde gösterilen hat/cihaz durumu.</summary>
    public enum Durum
    {
        Bosta,
        CihazYok,
        HatYok,
        Zil,
        Yeni,
        Eski,
        Serit,
        SeritEski,
    }

    /// <summary>Arama listesindeki bir hücrenin çizim biçimi.</summary>
    public enum HucreTipi
    {
        Govde,
        Rozet,
        MonoBuyuk,
        Mono,
    }

    /// <summary>KoyuDugme'nin görünüm türü.</summary>
    public enum DugmeTuru
    {
        Birincil,
        Ikincil,
        Normal,
        Duz,
    }
}
