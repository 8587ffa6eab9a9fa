/*
 * Checks installed software against a signed file list: it reads the list with a size cap, has
 * Dogrulama parse and verify it against the key table, then hashes each listed file and folds the
 * per-file outcomes into one software code. The parameterless Calistir supplies real paths under
 * the common application data folder, the pending-rename registry value and the COM registration
 * of cidv45.dll. The overload takes these as delegates so each can be replaced. One StringBuilder
 * collects every detail line and becomes Ayrinti. If the list cannot be used, the check stops
 * early and no file is hashed.
 */
using System;
using TelraTro.CallerId;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace ArayanNumara
{
    /// <summary>Yazilim butunluk denetimi: imzali dosya listesini okur, listedeki her dosyanin boyunu ve SHA-256
    /// ozetini diskteki kopyayla karsilastirir ve tek bir yazilim kodu uretir.</summary>
    public static class ButunlukDenetimi
    {
        /// <summary>
        /// CLSID whose InprocServer32 default value Cidv45Kaydi reads to find where cidv45.dll is
        /// registered.
        /// </summary>
        private const string Cidv45Clsid = "{999DD9D2-8906-4232-98EF-9EECB9B10DAD}";
        /// <summary>
        /// Hex SHA-256 that DosyaDenetle accepts for cidv45.dll as Uyumlu when the file does not
        /// match its list entry.
        /// </summary>
        private const string UreticiCidv45Sha = "3C461C5F463EF374BBD3BD7ACBFB30664993A9FB6BEFC381EDEA752C6B43DCE7";

        public static ButunlukSonucu Calistir(AnahtarTablosu t)
        {
            // kok is captured by both delegates, so the list path, default file locations and the
            // COM lookup share one root.
            string kok = Kok();
            return Calistir(t,
                Path.Combine(Path.Combine(kok, "_cid"), "butunluk.imz"),
                delegate(ListeDosyasi d) { return DosyaYolu(d, kok); },
                Bekleyenler,
                delegate { return Cidv45Kaydi(kok); });
        }

        // Yollar, bekleyen dosyalar ve COM kaydi disaridan verilebilir (testler icin).
        public static ButunlukSonucu Calistir(AnahtarTablosu t, string listeYolu,
            Func<ListeDosyasi, string> yolCoz, Func<string[]> bekleyenler, Func<string> cidv45Kaydi)
        {
            if (t == null) throw new ArgumentNullException("t");
            if (listeYolu == null) throw new ArgumentNullException("listeYolu");
            if (yolCoz == null) throw new ArgumentNullException("yolCoz");
            ButunlukSonucu s = new ButunlukSonucu();
            StringBuilder log = new StringBuilder();
            byte[] veri;
            int og = ListeOku(listeYolu, out veri, log);
            // ListeOku codes map as follows: 1 (missing) gives Y3, 2 (any other exception) gives
            // Y6, and 3 (oversize or short read) becomes a BicimHatasi result, which the next
            // branch reports as Y4.
            if (og == 1) { s.Kod = "Y3"; s.Ayrinti = "liste yok: " + listeYolu; return s; }
            if (og == 2) { s.Kod = "Y6"; s.Ayrinti = "liste okunamadi: " + listeYolu + " " + log; return s; }
            ListeSonucu ls = og == 3 ? DosyaDuzeyiHata() : Dogrulama.ListeCoz(veri, t);
            if (ls.Durum != ListeDurum.Gecerli)
            {
                // Only DenetimHatasi maps to Y6, and every other non-valid state maps to Y4.
                s.Kod = ls.Durum == ListeDurum.DenetimHatasi ? "Y6" : "Y4";
                s.Ayrinti = "liste " + listeYolu + ": " + ls.Yaz() + (ls.Ayrintili ? " (anahtar " + ls.Anahtar + ", sira " + ls.Sira + ")" : "") + log;
                return s;
            }
            // Liste is set only for a valid list, so DurumSatiri.Kur receives null revocations
            // whenever the list failed.
            s.Liste = ls;
            log.Append("liste " + listeYolu + ": GECERLI surum " + ls.Surum + " sira " + ls.Sira +
                       " anahtar " + ls.Anahtar + " dosya " + ls.Dosyalar.Count + " iptal_anahtar " + ls.IptalAnahtarlar.Count + " iptal " + ls.Iptaller.Count);
            // Pending renames are read once and shared by every file check. A null delegate or
            // result means no file counts as pending.
            string[] pfro = bekleyenler != null ? bekleyenler() : null;
            System.Collections.Generic.List<Dogrulama.Dosya> sonuc = new System.Collections.Generic.List<Dogrulama.Dosya>();
            foreach (ListeDosyasi d in ls.Dosyalar)
                sonuc.Add(DosyaDenetle(d, yolCoz(d), cidv45Kaydi, pfro, log));
            s.Kod = Dogrulama.YazilimKodu(3, sonuc);
            s.Ayrinti = log.ToString();
            return s;
        }

        private static ListeSonucu DosyaDuzeyiHata()
        {
            return new ListeSonucu { Durum = ListeDurum.BicimHatasi, Satir = 0 };
        }

        // 0 = okundu, 1 = yok, 2 = okunamadi, 3 = boyut hatali (16 KiB ustu ya da eksik okuma).
        public static int ListeOku(string yol, out byte[] veri, StringBuilder log)
        {
            veri = null;
            try
            {
                using (FileStream f = new FileStream(yol, FileMode.Open, FileAccess.Read,
                                                     FileShare.ReadWrite | FileShare.Delete))
                {
                    long n = f.Length;
                    // A 16384-byte file is read, but a 16385-byte one returns 3 before any buffer
                    // is allocated.
                    if (n > 16 * 1024) { log.Append(" boy " + n); return 3; }
                    // The extra byte detects a file that grew after Length was read: off reaches n
                    // + 1 and the check below rejects it, as it does when off stays below n. An
                    // empty file returns 0 with an empty array.
                    byte[] b = new byte[n + 1];
                    int off = 0, r;
                    while (off < b.Length && (r = f.Read(b, off, b.Length - off)) > 0) off += r;
                    if (off != n) { log.Append(" okunan " + off + " / boy " + n); return 3; }
                    veri = new byte[off];
                    Buffer.BlockCopy(b, 0, veri, 0, off);
                    return 0;
                }
            }
            catch (FileNotFoundException) { return 1; }
            catch (DirectoryNotFoundException) { return 1; }
            catch (Exception x) { log.Append(x.GetType().Name); return 2; }
        }

        private static Dogrulama.Dosya DosyaDenetle(ListeDosyasi d, string tam, Func<string> cidv45Kaydi, string[] pfro, StringBuilder log)
        {
            bool comdir = string.Equals(d.Ad, "cidv45.dll", StringComparison.OrdinalIgnoreCase);
            if (comdir)
            {
                string kayit = cidv45Kaydi == null ? null : cidv45Kaydi();
                // A registration pointing to another path means the listed copy is not hashed and
                // counts as Uyumlu. A null registration falls through to normal hashing.
                if (kayit != null && !string.Equals(kayit, tam, StringComparison.OrdinalIgnoreCase))
                {
                    log.Append("\n  " + d.Ad + ": BASKA KONUM (COM kaydi " + kayit + ")");
                    return Dogrulama.Dosya.Uyumlu;
                }
            }
            long boy; string sha;
            int oz = Ozet(tam, out boy, out sha);
            // Order matters: an unreadable file stops first, then an exact size and hash match,
            // and only then the vendor hash. Digests are compared with ordinal ==, so their case
            // must agree with the list.
            if (oz == 2) { log.Append("\n  " + d.Ad + ": OKUNAMADI " + tam); return Dogrulama.Dosya.Okunamadi; }
            if (oz == 0 && boy == d.Boy && sha == d.Sha) { log.Append("\n  " + d.Ad + ": TAMAM"); return Dogrulama.Dosya.Tamam; }
            if (comdir && oz == 0 && sha == UreticiCidv45Sha) { log.Append("\n  " + d.Ad + ": URETICI OZGUN BILESENI"); return Dogrulama.Dosya.Uyumlu; }
            // A missing or different file becomes Bekliyor instead of Farkli when a pending rename
            // targets its path. The hash prefix is logged only for FARKLI, because sha is empty
            // when the file is missing.
            bool bekliyor = Dogrulama.BekleyenHedefVar(pfro, tam);
            log.Append("\n  " + d.Ad + ": " + (oz == 1 ? "YOK" : "FARKLI boy " + boy + " sha " + sha.Substring(0, 16)) +
                       (bekliyor ? " (yeniden baslatmada degisecek)" : "") + " " + tam);
            return bekliyor ? Dogrulama.Dosya.Bekliyor : Dogrulama.Dosya.Farkli;
        }

        // 0 = ozet alindi, 1 = dosya yok, 2 = okunamadi.
        private static int Ozet(string yol, out long boy, out string sha)
        {
            boy = -1; sha = "";
            try
            {
                using (FileStream f = new FileStream(yol, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (SHA256Cng h = new SHA256Cng())
                { boy = f.Length; sha = Dogrulama.HexYaz(h.ComputeHash(f)); return 0; }
            }
            catch (FileNotFoundException) { return 1; } catch (DirectoryNotFoundException) { return 1; }
            catch { return 2; }
        }

        private static string DosyaYolu(ListeDosyasi d, string kok)
        {
            // Any Konum other than win_cid or sys, including null, falls back to the _cid folder
            // under kok.
            if (d.Konum == "win_cid") return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "_cid"), d.Ad);
            if (d.Konum == "sys") return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), d.Ad);
            return Path.Combine(Path.Combine(kok, "_cid"), d.Ad);
        }

        private static string Kok()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        // COM bileseninin kayitli InprocServer32 yolu; yoksa ya da gecersizse null.
        private static string Cidv45Kaydi(string kok)
        {
            try
            {
                // Any exception here yields null, which DosyaDenetle treats as having no
                // registration.
                using (RegistryKey k = Registry.ClassesRoot.OpenSubKey("CLSID\\" + Cidv45Clsid + "\\InprocServer32"))
                {
                    if (k == null) return null;
                    string deger = k.GetValue("") as string;
                    if (string.IsNullOrEmpty(deger)) return null;
                    // Whitespace is trimmed before the quotes, then variables are expanded.
                    // Relative results are rejected, and GetFullPath normalises rooted ones before
                    // the case-insensitive comparison in DosyaDenetle.
                    deger = Environment.ExpandEnvironmentVariables(deger.Trim().Trim('"'));
                    if (!Path.IsPathRooted(deger)) return null;
                    return Path.GetFullPath(deger);
                }
            }
            catch { return null; }
        }

        // Yeniden baslatmada uygulanacak dosya tasima/silme islemleri.
        private static string[] Bekleyenler()
        {
            try
            {
                using (RegistryKey k = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Session Manager"))
                {
                    if (k == null) return null;
                    // The multi-string value comes back as string[]; as gives null when it is
                    // absent or stored with another type.
                    return k.GetValue("PendingFileRenameOperations") as string[];
                }
            }
            catch { return null; }
        }
    }
}
