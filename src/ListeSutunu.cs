/*
 * Plain data holders for a list's columns and rows; a column gets its key, title and width from
 * the constructor, and every other field is set directly by the code that uses it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ArayanNumara
{
    public class ListeSutunu
    {
        public string Anahtar;
        public string Baslik;
        public int Genislik;
        public float Esnek;
        public HucreTipi Tip;
        /// <summary>
        /// Defaults unless overridden: cells align middle-left and the column minimum is 40.
        /// </summary>
        public ContentAlignment Hiza = ContentAlignment.MiddleLeft;
        public int EnAz = 40;
        public bool Gizli;

        public ListeSutunu(string anahtar, string baslik, int genislik)
        {
            Anahtar = anahtar;
            Baslik = baslik;
            Genislik = genislik;
        }
    }

    public class ListeSatiri
    {
        public string[] Hucre;
        public int Hat;
        public bool Yeni;
        public object Etiket;

        /// <summary>
        /// Because of params, passing an existing array stores that same array as the row's cells,
        /// so later changes to it show in the row.
        /// </summary>
        public ListeSatiri(params string[] h)
        {
            Hucre = h;
        }
    }
}
