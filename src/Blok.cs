using System.Drawing;

namespace ArayanNumara
{
    /// <summary>KoyuMetin'de çizilen belge bloğunun türü.</summary>
    public enum BlokTipi
    {
        Bolum,
        Paragraf,
        Baslik,
        Madde,
        Bilgi,
        Kod,
        Ayrac,
    }

    /// <summary>
    /// Belgelerin tek bloğu. Ikinci, Bilgi bloğunda kalın ilk satırın altındaki metindir; Renk
    /// boşsa (Color.Empty) türün varsayılan rengi kullanılır.
    /// </summary>
    public class Blok
    {
        public BlokTipi Tip;
        public string Metin;
        public string Ikinci;
        public Color Renk = Color.Empty;

        public Blok(BlokTipi tip, string metin)
        {
            Tip = tip;
            Metin = metin;
        }

        public Blok(BlokTipi tip, string metin, string ikinci, Color renk)
        {
            Tip = tip;
            Metin = metin;
            Ikinci = ikinci;
            Renk = renk;
        }
    }
}
