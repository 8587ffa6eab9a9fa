/*
 * Checks a device's signed serial and a signed integrity list, then turns the outcomes into short
 * status codes with display text and colour. CihazKarar parses the device's signature string with
 * Dize5Coz, takes a key blob from AnahtarTablosu and verifies an ECDSA signature over the message
 * built by MesajKur. IptalUygula then applies revocations from a list that ListeCoz parsed and
 * verified. ListeCoz checks liste.txt line by line in a fixed section order and verifies its
 * signature over every byte before the imza line. YazilimKodu, CihazKodu, Metin and Renk map these
 * outcomes to codes, text and theme colours.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using TelraTro.CallerId;

namespace ArayanNumara {

public static class Dogrulama
{
    /// <summary>
    /// The bound N as 32 big-endian bytes; SayiAralikta requires each signature half to be below
    /// it.
    /// </summary>
    static readonly byte[] P256N = Hex(
        "FFFFFFFF00000000FFFFFFFFFFFFFFFFBCE6FAADA7179E84F3B9CAC2FC632551");

    /// <summary>
    /// Reads two characters per byte, so an odd final character is ignored, and a pair that is not
    /// hex makes Convert.ToByte throw.
    /// </summary>
    public static byte[] Hex(string h)
    {
        var b = new byte[h.Length / 2];
        for (int i = 0; i < b.Length; i++)
            b[i] = Convert.ToByte(h.Substring(2 * i, 2), 16);
        return b;
    }
    /// <summary>
    /// Writes two uppercase digits per byte with the invariant culture, so its output can match the
    /// uppercase-only iptal lines checked by HexBuyukDize.
    /// </summary>
    public static string HexYaz(byte[] b)
    {
        var sb = new StringBuilder(b.Length * 2);
        foreach (var x in b) sb.Append(x.ToString("X2", CultureInfo.InvariantCulture));
        return sb.ToString();
    }
    /// <summary>
    /// Compares byte by byte; two nulls count as equal, while a single null does not.
    /// </summary>
    public static bool Esit(byte[] a, byte[] b)
    {
        if (a == null || b == null) return a == b;
        if (a.Length != b.Length) return false;
        for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
        return true;
    }
    public static byte[] Sha256(byte[] b)
    {
        using (var h = new SHA256Cng()) return h.ComputeHash(b);
    }
    /// <summary>
    /// A valid serial has exactly 12 characters, each a digit or uppercase A-F. Lowercase is
    /// rejected, and MesajKur and SeriOzeti depend on that.
    /// </summary>
    public static bool SeriOk(string s)
    {
        if (s == null || s.Length != 12) return false;
        foreach (char c in s) if ("0123456789ABCDEF".IndexOf(c) < 0) return false;
        return true;
    }
    // Yazılımın mesajı: 25 bayt, her zaman büyük harfli seri
    public static byte[] MesajKur(int kk, string seri)
    {
        if (!SeriOk(seri)) throw new ArgumentException("seri");
        // Layout: a 12-byte ASCII prefix at 0-11, the low byte of kk at 12 and the 12 serial
        // characters at 13-24; for example, kk 241 is stored as 0xF1.
        var b = new byte[25];
        Encoding.ASCII.GetBytes("P890N-SERI-1", 0, 12, b, 0);
        b[12] = (byte)kk;
        Encoding.ASCII.GetBytes(seri, 0, 12, b, 13);
        return b;
    }
    /// <summary>
    /// Hashes 29 bytes with SHA-256: a 17-byte fixed prefix followed by the 12 serial characters.
    /// The digest looks up the serial in the old-card table and, as uppercase hex, in the list's
    /// iptal lines.
    /// </summary>
    public static byte[] SeriOzeti(string seri)
    {
        if (!SeriOk(seri)) throw new ArgumentException("seri");
        var b = new byte[29];
        Encoding.ASCII.GetBytes("P890N-SERI-OZET-1", 0, 17, b, 0);
        Encoding.ASCII.GetBytes(seri, 0, 12, b, 17);
        return Sha256(b);
    }
    /// <summary>
    /// Numbers 1-15 and 241-248 are device keys, and 17-31 and 249-254 are release keys. 0, 16,
    /// 32-240 and 255 get an empty string, which no caller in this class accepts.
    /// </summary>
    public static string AnahtarTuru(int no)
    {
        if ((no >= 1 && no <= 15) || (no >= 241 && no <= 248)) return "cihaz";
        if ((no >= 17 && no <= 31) || (no >= 249 && no <= 254)) return "surum";
        return "";
    }
    /// <summary>
    /// In a Release table, numbers 240-254 are refused before any key lookup.
    /// </summary>
    public static bool TestAraliginda(int no) { return no >= 240 && no <= 254; }
    // İmzadaki her sayı 1…(N-1) aralığında olmalı.
    public static bool Aralikta(byte[] imza)
    {
        // The signature is r and s, stored as two 32-byte big-endian halves.
        if (imza == null || imza.Length != 64) return false;
        return SayiAralikta(imza, 0) && SayiAralikta(imza, 32);
    }
    static bool SayiAralikta(byte[] b, int ofs)
    {
        // An all-zero half is out of range.
        bool sifir = true;
        for (int i = 0; i < 32; i++) if (b[ofs + i] != 0) { sifir = false; break; }
        if (sifir) return false;
        // Compares with N big-endian, so the first differing byte decides. If all 32 bytes match,
        // the value equals N and fails.
        for (int i = 0; i < 32; i++)
        {
            if (b[ofs + i] < P256N[i]) return true;
            if (b[ofs + i] > P256N[i]) return false;
        }
        return false;   // eşitse N
    }
    /// <summary>
    /// Decodes exactly 86 characters of unpadded base64url into 64 bytes and returns null for any
    /// other length or character. The first 84 characters form 21 groups of four, each giving 3
    /// bytes, for 63 bytes in all. The last two characters carry 12 bits, and the top 8 of them
    /// become byte 63.
    /// </summary>
    public static byte[] B64Coz86(string s)
    {
        if (s == null || s.Length != 86) return null;
        int[] v = new int[s.Length];
        for (int i = 0; i < s.Length; i++)
        {
            int t = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_".IndexOf(s[i]);
            if (t < 0) return null;
            v[i] = t;
        }
        // The low 4 bits of the last character carry no data and must be zero, so each 64-byte
        // value has only one accepted spelling: 'A' passes here, but 'B' (value 1) fails.
        if ((v[85] & 15) != 0) return null;
        var r = new byte[64];
        int d = 0;
        for (int i = 0; i < 84; i += 4)
        {
            int n = (v[i] << 18) | (v[i + 1] << 12) | (v[i + 2] << 6) | v[i + 3];
            r[d++] = (byte)(n >> 16); r[d++] = (byte)(n >> 8); r[d++] = (byte)n;
        }
        r[d] = (byte)((v[84] << 2) | (v[85] >> 4));
        return r;
    }
    // Büyük harf zorunlu
    static bool HexBuyuk(char c) { return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F'); }
    /// <summary>
    /// The signed form is '1', then two uppercase hex digits for the key number, then 86 base64url
    /// characters, 89 in all. kk and imza stay -1 and null unless the result is Imzali.
    /// </summary>
    public static Dize5Durum Dize5Coz(string d, out int kk, out byte[] imza)
    {
        kk = -1; imza = null;
        if (d == null) return Dize5Durum.BicimHatasi;
        // tek karakter: "0" imzasız, "X" bozuk; diğer her şey biçim hatası
        if (d.Length == 1)
        {
            if (d == "0") return Dize5Durum.Imzasiz;
            if (d == "X") return Dize5Durum.Bozuk;
            return Dize5Durum.BicimHatasi;
        }
        if (d.Length != 89) return Dize5Durum.BicimHatasi;
        if (d[0] != '1') return Dize5Durum.BicimHatasi;
        if (!HexBuyuk(d[1]) || !HexBuyuk(d[2])) return Dize5Durum.BicimHatasi;
        var cozulen = B64Coz86(d.Substring(3));
        // A null from B64Coz86 also fails this check, so bad encoding and out-of-range numbers
        // both give BicimHatasi.
        if (!Aralikta(cozulen)) return Dize5Durum.BicimHatasi;
        // For example, a string starting '1F1' gives kk 241.
        kk = Convert.ToInt32(d.Substring(1, 2), 16);
        imza = cozulen;
        return Dize5Durum.Imzali;
    }
    // 1 geçerli, 0 geçersiz, -1 denetimin kendisi kuramadı
    public static int EcdsaDogrula(byte[] blob, byte[] mesaj, byte[] imza)
    {
        // The message is hashed here, and VerifyHash checks the signature against this SHA-256
        // digest.
        var h = Sha256(mesaj);
        CngKey key;
        // A blob that cannot be imported makes the check itself unusable rather than the signature
        // wrong, so the result is -1.
        try { key = CngKey.Import(blob, CngKeyBlobFormat.EccPublicBlob); }
        catch { return -1; }
        try
        {
            using (var a = new ECDsaCng(key))
            {
                // An exception from VerifyHash counts as an invalid signature (0). Other failures,
                // such as creating ECDsaCng, give -1, and the key is disposed in finally on every
                // path after import.
                try { return a.VerifyHash(h, imza) ? 1 : 0; }
                catch { return 0; }
            }
        }
        catch { return -1; }
        finally { key.Dispose(); }
    }
    /// <summary>
    /// Checks in this order: serial format, old-card membership of the serial's digest, the
    /// unsigned result when no signature was requested, parsing, the test-key check, device-key
    /// lookup and ECDSA verification. kk keeps a key number only when a signed string parsed;
    /// otherwise it is -1.
    /// </summary>
    public static CihazImza CihazKarar(string seri, bool istendi, string dize,
        AnahtarTablosu t, out int kk)
    {
        kk = -1;
        if (!SeriOk(seri)) return CihazImza.SeriBicimDisi;
        bool eskiKart = t.EskiKartta(SeriOzeti(seri));
        if (!istendi)
            return eskiKart ? CihazImza.ImzasizListede : CihazImza.ImzasizListedeDegil;
        if (dize == null) return CihazImza.IstekBasarisiz;
        byte[] imza;
        var r = Dize5Coz(dize, out kk, out imza);
        // An unsigned '0' or corrupt 'X' answer is treated like an unrequested signature and falls
        // back to the old-card check.
        if (r == Dize5Durum.Imzasiz || r == Dize5Durum.Bozuk)
        {
            kk = -1;
            return eskiKart ? CihazImza.ImzasizListede : CihazImza.ImzasizListedeDegil;
        }
        if (r == Dize5Durum.BicimHatasi) return CihazImza.BicimHatasi;
        if (t.Release && TestAraliginda(kk)) return CihazImza.TestAnahtari;
        // Only device key numbers are looked up. A release key number in a device string gets no
        // blob and ends as BilinmeyenAnahtar.
        byte[] blob = AnahtarTuru(kk) == "cihaz" ? t.CihazBlobu(kk) : null;
        if (blob == null) return CihazImza.BilinmeyenAnahtar;
        int g = EcdsaDogrula(blob, MesajKur(kk, seri), imza);
        if (g < 0) return CihazImza.DenetimHatasi;
        if (g != 1) return CihazImza.Gecersiz;
        return CihazImza.Gecerli;
    }
    /// <summary>
    /// Only a list whose signature verified (Gecerli) can revoke. Only Gecerli and ImzasizListede can
    /// change; key revocation applies only to Gecerli, since unsigned devices have no key.
    /// </summary>
    public static CihazImza IptalUygula(CihazImza s, string seri, int kk,
        ListeSonucu liste, out string neden)
    {
        neden = "";
        if (liste == null || liste.Durum != ListeDurum.Gecerli) return s;
        switch (s)
        {
            case CihazImza.Gecerli:
            case CihazImza.ImzasizListede:
                // Serial revocation compares the uppercase hex of SeriOzeti with the list entries,
                // which HexBuyukDize also forces to uppercase.
                var ko = HexYaz(SeriOzeti(seri));
                bool sd = liste.Iptaller.Contains(ko);
                if (s == CihazImza.ImzasizListede)
                {
                    if (sd) { neden = "earlier box revoked"; return CihazImza.IptalEdildi; }
                    return s;
                }
                if (sd) { neden = "serial revoked"; return CihazImza.IptalEdildi; }
                // The key is checked only after the serial, so a device revoked both ways reports
                // 'serial revoked'.
                if (liste.IptalAnahtarlar.Contains(kk))
                {
                    neden = "key revoked";
                    return CihazImza.IptalEdildi;
                }
                return s;
        }
        return s;
    }
    // ---------- liste.txt ----------
    public static ListeSonucu ListeCoz(byte[] d, AnahtarTablosu t)
    {
        var R = new ListeSonucu();
        if (d == null || d.Length > 16384) return Bicim(R, 0);
        int n = 1;
        foreach (var c in d)
        {
            if (c == 10) n++;
            else if (c < 32 || c > 126) return Bicim(R, n);
        }
        if (d.Length == 0) return Bicim(R, 1);
        if (d[d.Length - 1] != 10)
        {
            // eksik son satır sonu sessiz kesme demektir
            int sayi = 0;
            foreach (var c in d) if (c == 10) sayi++;
            return Bicim(R, sayi + 1);
        }
        // yalnız '\n' ile ayrılır
        var gr = Encoding.ASCII.GetString(d, 0, d.Length - 1).Split('\n');
        // gorulen records the section reached: 0 while dosya lines are still allowed, 1 after an
        // iptal_anahtar line and 2 after an iptal line.
        var gorulen = 0;
        int dosyaAdet = 0;
        var kAnahtar = new Dictionary<int, bool>();   // iptal_anahtar no'su
        var kIptal = new Dictionary<string, bool>();  // iptal özeti; büyük/küçük ayrı
        var kDosya = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        bool imzada = false;
        int imzaBaslangici = -1;  // imza= satırının ilk baytı
        byte[] imza = null;
        // Offset where the next line starts. With single-byte ASCII, string lengths equal byte
        // counts.
        int baytOfs = 0;
        for (int s = 0; s < gr.Length; s++)
        {
            int no = s + 1;
            var sat = gr[s];
            int satBas = baytOfs;
            baytOfs += sat.Length + 1;   // sonundaki 10
            // Any line after imza is an error, so imza must be last.
            if (imzada) return Bicim(R, no);
            if (sat.Length > 255) return Bicim(R, no);
            if (sat.Length == 0) return Bicim(R, no);
            // Fields are separated by exactly one space, so Split(' ') never yields an empty
            // field.
            if (sat[0] == ' ' || sat[sat.Length - 1] == ' ' || sat.Contains("  "))
                return Bicim(R, no);
            var p = sat.Split(' ');
            if (no == 1)
            {
                if (sat != "P890N-BUTUNLUK-1") return Bicim(R, no);
                continue;
            }
            if (no == 2)
            {
                if (p.Length != 2 || p[0] != "surum" || !NoktaliSayi(p[1], 3)) return Bicim(R, no);
                R.Surum = p[1]; continue;
            }
            if (no == 3)
            {
                // sira has 1-5 digits, no leading zero and a value of at most 65535, so '0' and
                // '00012' fail.
                if (p.Length != 2 || p[0] != "sira" || !Ondalik(p[1], 5)
                    || long.Parse(p[1], CultureInfo.InvariantCulture) > 65535)
                    return Bicim(R, no);
                R.Sira = p[1]; continue;
            }
            if (no == 4)
            {
                if (p.Length != 2 || p[0] != "anahtar" || !HexBuyukDize(p[1], 2)) return Bicim(R, no);
                R.Anahtar = p[1]; continue;
            }
            var et = p[0];
            if (et == "dosya")
            {
                // dosya lines must come before any revocation line.
                if (gorulen != 0) return Bicim(R, no);
                dosyaAdet++;
                if (dosyaAdet > 32) return Bicim(R, no);
                // The fields are: name, location (win_cid, sys or app), a four-part version or
                // '-', a size from 1 to 16777216, and 64 uppercase hex characters.
                if (p.Length != 6) return Bicim(R, no);
                // Names must be unique ignoring case, because kDosya uses OrdinalIgnoreCase.
                if (!AdOk(p[1]) || kDosya.ContainsKey(p[1])) return Bicim(R, no);
                kDosya[p[1]] = true;
                if (p[2] != "win_cid" && p[2] != "sys" && p[2] != "app") return Bicim(R, no);
                if (p[3] != "-" && !NoktaliSayi(p[3], 4)) return Bicim(R, no);
                if (!Ondalik(p[4], 8)
                    || long.Parse(p[4], CultureInfo.InvariantCulture) > 16777216L)
                    return Bicim(R, no);
                if (!HexBuyukDize(p[5], 64)) return Bicim(R, no);
                var df = new ListeDosyasi();
                df.Ad = p[1]; df.Konum = p[2]; df.Surum = p[3];
                df.Boy = long.Parse(p[4], CultureInfo.InvariantCulture);
                df.Sha = p[5];
                R.Dosyalar.Add(df);
                continue;
            }
            if (et == "iptal_anahtar")
            {
                // sıra: dosya* iptal_anahtar* iptal* imza?
                if (dosyaAdet == 0 || gorulen > 1) return Bicim(R, no);
                gorulen = 1;
                // At most 14 key revocations are allowed, and they cannot follow an iptal line.
                if (R.IptalAnahtarlar.Count + 1 > 14) return Bicim(R, no);
                if (p.Length != 2 || !HexBuyukDize(p[1], 2)) return Bicim(R, no);
                // cihaz anahtarları 1-15 ve 241-248; sürüm anahtarı iptal edilmez
                int ano = Convert.ToInt32(p[1], 16);
                if (AnahtarTuru(ano) != "cihaz") return Bicim(R, no);
                if (kAnahtar.ContainsKey(ano)) return Bicim(R, no);   // yinelenen no
                kAnahtar[ano] = true;
                R.IptalAnahtarlar.Add(ano);
                continue;
            }
            if (et == "iptal")
            {
                if (dosyaAdet == 0) return Bicim(R, no);
                gorulen = 2;
                // At most 200 digests are allowed, and iptal lines may follow dosya lines
                // directly.
                if (R.Iptaller.Count + 1 > 200) return Bicim(R, no);
                if (p.Length != 2 || !HexBuyukDize(p[1], 64)) return Bicim(R, no);
                if (kIptal.ContainsKey(p[1])) return Bicim(R, no);   // yinelenen özet
                kIptal[p[1]] = true;
                R.Iptaller.Add(p[1]);
                continue;
            }
            if (et == "imza")
            {
                // imza needs at least one dosya line and may follow any section.
                if (dosyaAdet == 0 || p.Length != 2) return Bicim(R, no);
                imza = B64Coz86(p[1]);
                if (!Aralikta(imza)) return Bicim(R, no);
                imzada = true;
                // The signed message is every byte before this line's first byte.
                imzaBaslangici = satBas;
                continue;
            }
            return Bicim(R, no);
        }
        // A list that ends without imza fails on the line after its last one.
        if (!imzada) return Bicim(R, gr.Length + 1);
        R.Ayrintili = true;
        // anahtar_en_az_sira KATI: sıra < en_az → geçersiz liste
        if (int.Parse(R.Sira, CultureInfo.InvariantCulture) < t.EnAzSira)
            return Bicim(R, 3);
        int at = Convert.ToInt32(R.Anahtar, 16);
        // The list key must be a release key; a device or unassigned number gives TurRed.
        if (AnahtarTuru(at) != "surum") { R.Durum = ListeDurum.TurRed; return R; }
        if (t.Release && TestAraliginda(at)) { R.Durum = ListeDurum.TestRed; return R; }
        byte[] blob = t.SurumBlobu(at);
        if (blob == null) { R.Durum = ListeDurum.AnahtarYok; return R; }
        // For example, if the imza line starts at byte 700, bytes 0-699 are verified, including
        // the LF that ends the previous line.
        var mesaj = new byte[imzaBaslangici];
        Buffer.BlockCopy(d, 0, mesaj, 0, imzaBaslangici);
        int g = EcdsaDogrula(blob, mesaj, imza);
        // -1 denetim kuramadı; bu 'liste bozuk'tan ayrı bir durum.
        R.Durum = g < 0 ? ListeDurum.DenetimHatasi : (g == 1 ? ListeDurum.Gecerli : ListeDurum.ImzaGecersiz);
        return R;
    }
    // ayrıştırma başarısızlığı
    static ListeSonucu Bicim(ListeSonucu R, int satir)
    {
        R.Durum = ListeDurum.BicimHatasi; R.Satir = satir; R.Ayrintili = false;
        return R;
    }
    // Ondalık sayı: ilk hane 1-9 ve en fazla verilen sayıda hane.
    static bool Ondalik(string s, int enCokHane)
    {
        // '0' and any number with a leading zero fail.
        if (string.IsNullOrEmpty(s) || s.Length > enCokHane || s[0] < '1' || s[0] > '9') return false;
        foreach (char c in s) if (c < '0' || c > '9') return false;
        return true;
    }
    static bool NoktaliSayi(string s, int parca)
    {
        // Needs exactly parca dot-separated parts, each non-empty and all digits. Leading zeros
        // and any part length are allowed, so with parca 3, '1.02.3' passes and '1..3' fails.
        var p = s.Split('.');
        if (p.Length != parca) return false;
        foreach (var x in p)
        {
            if (x.Length == 0) return false;
            foreach (char c in x) if (c < '0' || c > '9') return false;
        }
        return true;
    }
    static string YolNormal(string p)
    {
        // Removes a leading '!' and then the NT '\??\' prefix, so "!\??\C:\a.dll" becomes
        // "C:\a.dll".
        p = (p ?? "").Trim();
        if (p.StartsWith("!", StringComparison.Ordinal)) p = p.Substring(1);
        if (p.StartsWith("\\??\\", StringComparison.Ordinal)) p = p.Substring(4);
        return p;
    }
    // ---------- sınıflandırma ----------
    static bool HexBuyukDize(string s, int uz)
    {
        // Needs exactly uz characters, each a digit or uppercase A-F; null fails.
        if (s == null || s.Length != uz) return false;
        foreach (char c in s)
            if (c != '0' && c != '1' && c != '2' && c != '3' && c != '4' && c != '5'
                && c != '6' && c != '7' && c != '8' && c != '9'
                && c != 'A' && c != 'B' && c != 'C' && c != 'D' && c != 'E' && c != 'F')
                return false;
        return true;
    }
    // dosya adı: ^[A-Za-z0-9._-]{1,64}$ (normal NTFS dosya adları)
    static bool AdOk(string s)
    {
        if (string.IsNullOrEmpty(s) || s.Length > 64) return false;
        foreach (char c in s)
            if (!((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')
                || c == '.' || c == '_' || c == '-')) return false;
        return true;
    }
    /// <summary>
    /// Per-file states from the caller's checks, which YazilimKodu reads.
    /// </summary>
    public enum Dosya { Tamam, Farkli, Bekliyor, Okunamadi, Uyumlu }
    // Tamamlanmamış kurulum işlemleri: PendingFileRenameOperations'taki hedef yollar.
    public static bool BekleyenHedefVar(string[] pfro, string hedef)
    {
        // The array holds source/target pairs, so only odd indices are targets. Empty targets are
        // skipped. Both sides go through YolNormal and are compared ignoring case.
        if (pfro == null || string.IsNullOrEmpty(hedef)) return false;
        var h = YolNormal(hedef);
        for (int i = 1; i < pfro.Length; i += 2)
        {
            var to = YolNormal(pfro[i]);
            if (to.Length > 0 && string.Equals(to, h, StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }
    /// <summary>
    /// listeHali 0 gives Y3, 1 gives Y6, 3 lets the file states decide, and any other value gives
    /// Y4. Among files, Farkli outranks Bekliyor, then Okunamadi, then Uyumlu. With none of these,
    /// or with no files, the code is Y1.
    /// </summary>
    public static string YazilimKodu(int listeHali, IList<Dosya> dosyalar)
    {
        if (listeHali == 0) return "Y3";
        if (listeHali == 1) return "Y6";
        if (listeHali != 3) return "Y4";
        bool fark = false, bekliyor = false, okunamadi = false, uyumlu = false;
        if (dosyalar != null)
            foreach (var s in dosyalar)
            {
                if (s == Dosya.Farkli) fark = true;
                else if (s == Dosya.Bekliyor) bekliyor = true;
                else if (s == Dosya.Okunamadi) okunamadi = true;
                else if (s == Dosya.Uyumlu) uyumlu = true;
            }
        if (fark) return "Y2";
        if (bekliyor) return "Y5";
        if (okunamadi) return "Y6";
        if (uyumlu) return "Y7";
        return "Y1";
    }
    /// <summary>
    /// Invalid signature, unknown key, test key and format error all share C4. Unlisted states,
    /// such as SeriBicimDisi, IstekBasarisiz or DenetimHatasi, give C6.
    /// </summary>
    public static string CihazKodu(CihazImza s)
    {
        switch (s)
        {
            case CihazImza.Gecerli: return "C1";
            case CihazImza.ImzasizListede: return "C2";
            case CihazImza.ImzasizListedeDegil: return "C3";
            case CihazImza.Gecersiz: case CihazImza.BilinmeyenAnahtar: case CihazImza.TestAnahtari: case CihazImza.BicimHatasi: return "C4";
            case CihazImza.IptalEdildi: return "C5";
            default: return "C6";
        }
    }
    /// <summary>
    /// Unknown codes give an empty string.
    /// </summary>
    public static string Metin(string kod)
    {
        switch (kod)
        {
            case "Y1": return "Yazılım doğrulandı";
            case "Y2": return "Yazılım dosyaları değiştirilmiş ya da eksik: destek.example'dan yeniden kurun";
            case "Y3": return "Yazılım doğrulanamadı: doğrulama dosyası yok";
            case "Y4": return "Yazılım doğrulanamadı: doğrulama dosyası geçersiz";
            case "Y5": return "Güncelleme, bilgisayar yeniden başlatılınca tamamlanacak";
            case "Y6": return "Yazılım doğrulanamadı";
            case "Y7": return "Yazılım: üretici bileşeni kullanılıyor (uyumlu)";
            case "C1": return "Cihaz imzası doğrulandı";
            case "C2": return "Cihaz imzasız (kayıtlı eski kart)";
            case "C3": return "Cihaz imzasız";
            case "C4": return "Cihaz imzası geçersiz";
            case "C5": return "Cihaz kaydı iptal edilmiş: destek.example ile görüşün";
            case "C6": return "Cihaz imzası okunamadı";
            default: return "";
        }
    }
    public static Color Renk(string kod)
    {
        // Y1 and C1 get Tema.Basari; Y2, Y4, C4 and C5 get Tema.Uyari; all other codes get
        // Tema.Soluk.
        switch (kod)
        {
            case "Y1": case "C1": return Tema.Basari;
            case "Y2": case "Y4": case "C4": case "C5": return Tema.Uyari;
            default: return Tema.Soluk;
        }
    }
}
}
