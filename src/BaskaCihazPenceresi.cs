using System.Collections.Generic;

namespace ArayanNumara
{
    /// <summary>Başka firmanın Caller ID cihazı takılıyken gösterilen bilgi penceresi.</summary>
    public static class BaskaCihazPenceresi
    {
        public static MetinPenceresi Olustur()
        {
            MetinPenceresi p = new MetinPenceresi("Başka firmanın cihazı", new List<Blok>
            {
                new Blok(BlokTipi.Bolum, "Başka firmanın cihazı"),
                new Blok(BlokTipi.Bilgi, "Takılı cihaz P890N değil.",
                    "Bilgisayara başka bir firmanın Caller ID cihazı takılı. " + Marka.Urun + " yalnız P890N cihazıyla çalışır.", Tema.Uyari),
                new Blok(BlokTipi.Madde, "Takılı cihazı çıkarın."),
                new Blok(BlokTipi.Madde, "P890N cihazınızı USB kablosuyla bilgisayara takın. Program cihazı kendiliğinden bulur, yeniden başlatmaya gerek yoktur."),
            });
            p.DugmeEkle("Kapat", DugmeTuru.Birincil, delegate { p.Close(); });
            return p;
        }
    }
}
