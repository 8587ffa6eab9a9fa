/*
 * Runs the device's string 5 read and its evaluation on background threads for each polling round,
 * and starts the integrity check once, on its own thread, at the first round. ImzaYolDefteri
 * decides per round whether to clear the display, request a read or only re-evaluate, and it keeps
 * a generation number. A worker's result is delivered only while its generation is still current.
 * All defter access and every CihazSonucu call happen under _kilit, while reading and evaluating
 * run outside it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using TelraTro.CallerId;

namespace ArayanNumara
{
    /// <summary>Cihazin dize 5 okumasini arka planda yapar, sonucu degerlendirip bildirir; ilk turda butunluk
    /// denetimini ayri bir thread'de bir kez baslatir.</summary>
    public sealed class ImzaIzleyici
    {
        public Action<CihazImzaSonucu> CihazSonucu;    // degerlendirme bitince, nesil degismemisse
        public Action<ButunlukSonucu> ButunlukSonucu; // bir kez
        /// <summary>
        /// Okuyucu and ButunlukDenetle are replaceable and are called on worker threads, which also
        /// read Tablo.
        /// </summary>
        public Func<string, string> Okuyucu = CidDevice.ImzaDizesiOku;
        public Func<AnahtarTablosu, ButunlukSonucu> ButunlukDenetle = ButunlukDenetimi.Calistir;
        public AnahtarTablosu Tablo = AnahtarTablosu.Urun();

        private readonly ImzaYolDefteri _defter = new ImzaYolDefteri();
        // Izleyici durumu tek kilit altinda: okuma thread'leri ve UI'dan gelen turlar siralanir.
        private readonly object _kilit = new object();
        // Ilk cagri butunluk denetimini baslatir.
        private int _butunlukBasladi;

        public void Tur(bool bulundu, string yol, string seri, string urun, ushort bcd, bool istenebilir)
        {
            Tur(bulundu, yol, seri, urun, bcd, istenebilir, true, null);
        }

        public void Tur(bool bulundu, string yol, string seri, string urun, ushort bcd, bool istenebilir, bool tam, ICollection<string> gorulen)
        {
            // Exchange lets exactly one caller, from any thread, start the integrity check, and it
            // does so before the lock is taken.
            if (Interlocked.Exchange(ref _butunlukBasladi, 1) == 0) ButunlukBaslat();
            ImzaYolDefteri.Islem islem;
            bool iste;
            int nesil;
            lock (_kilit)
            {
                islem = _defter.Tur(bulundu, yol, seri, urun, bcd, istenebilir, tam, gorulen);
                if ((islem & ImzaYolDefteri.Islem.Temizle) != 0) Bildir(null); // gosterge eskisini aninda silsin
                if ((islem & (ImzaYolDefteri.Islem.Iste | ImzaYolDefteri.Islem.Degerlendir)) == 0) return;
                iste = (islem & ImzaYolDefteri.Islem.Iste) != 0;
                nesil = _defter.Nesil;
                // The thread starts under the lock, so generation and attempt are captured
                // together. If starting fails after a request was recorded, IstekBitti with null
                // releases it.
                try { IsBaslat(nesil, _defter.Deneme, yol, _defter.Seri, bcd, iste); }
                catch { if (iste) _defter.IstekBitti(nesil, null); } // thread baslatilamadi: istegi geri al
            }
        }

        // Okuma kilit disinda yapilir; sonuc yalniz kendi neslinde kabul edilir ve bildirilir.
        private void IsBaslat(int nesil, int deneme, string yol, string seri, ushort bcd, bool iste)
        {
            new Thread(delegate()
            {
                try
                {
                    string d = null;
                    string hata = "";
                    if (iste)
                    {
                        try { d = Okuyucu(yol); }
                        catch (Exception x) { d = null; hata = x.GetType().Name; }
                    }
                    lock (_kilit)
                    {
                        if (iste)
                        {
                            // When IstekBitti returns false, the read is dropped without
                            // notification.
                            if (!_defter.IstekBitti(nesil, d)) return;
                        }
                        else if (nesil != _defter.Nesil) return;
                    }
                    // Evaluation runs unlocked, so the generation is checked again before
                    // notifying.
                    CihazImzaSonucu s = Degerlendir(seri, bcd, iste, d, deneme, hata);
                    lock (_kilit)
                    {
                        if (nesil != _defter.Nesil) return; // bu arada yeni bir tur baslamis
                        Bildir(s);
                    }
                }
                catch { }
            })
            { IsBackground = true, Name = "imza-oku" }.Start();
        }

        private CihazImzaSonucu Degerlendir(string seri, ushort bcd, bool istendi, string dize, int deneme, string hata)
        {
            CihazImzaSonucu s = new CihazImzaSonucu();
            s.Seri = seri ?? "";
            s.Bcd = bcd;
            int anahtar;
            // A throw from CihazKarar becomes DenetimHatasi with key -1, and its exception type
            // becomes the error text.
            try { s.Durum = Dogrulama.CihazKarar(s.Seri, istendi, dize, Tablo, out anahtar); }
            catch (Exception ex) { s.Durum = CihazImza.DenetimHatasi; anahtar = -1; hata = ex.GetType().Name; }
            s.Anahtar = anahtar;
            // The BCD is shown as four hex digits, for example 0x0123 gives 0123. The key is shown
            // as two hex digits, for example 26 gives 1A, and only when it is 0 or more.
            string k = bcd.ToString("X4", CultureInfo.InvariantCulture);
            if (!istendi) s.Ayrinti = "bcd " + k + ", dize 5 istenmedi";
            else if (dize == null) s.Ayrinti = "bcd " + k + ", dize 5 istegi " + deneme + "/3 basarisiz" + (hata.Length > 0 ? " (" + hata + ")" : "");
            else s.Ayrinti = "bcd " + k + ", dize 5 " + dize.Length + " karakter" + (anahtar >= 0 ? ", anahtar " + anahtar.ToString("X2", CultureInfo.InvariantCulture) : "");
            return s;
        }

        private void Bildir(CihazImzaSonucu s)
        {
            // The handler always runs with _kilit held, so it must not wait on another thread that
            // calls Tur. Its exceptions are swallowed.
            Action<CihazImzaSonucu> a = CihazSonucu;
            if (a != null) try { a(s); } catch { }
        }

        // Tek seferlik butunluk denetimi, dize okumasindan ayri thread'de.
        private void ButunlukBaslat()
        {
            new Thread(delegate()
            {
                ButunlukSonucu r;
                // A throwing check is reported as Y6 with the exception type, so ButunlukSonucu is
                // still called once.
                try { r = ButunlukDenetle(Tablo); }
                catch (Exception x) { r = new ButunlukSonucu { Kod = "Y6", Ayrinti = "denetim hatasi: " + x.GetType().Name }; }
                Action<ButunlukSonucu> c = ButunlukSonucu;
                if (c != null) try { c(r); } catch { }
            })
            {
                // A background thread does not keep the process alive while the hashing is still
                // running.
                IsBackground = true,
                Priority = ThreadPriority.BelowNormal,
                Name = "butunluk-denetimi",
            }.Start();
        }
    }
}
