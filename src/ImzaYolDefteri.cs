/*
 * Tracks one device path and its serial across repeated polls and uses Islem flags to tell the
 * caller when to clear old results, start a signature request or evaluate without one. Tur runs on
 * each poll, and a change of path or serial calls Sifirla, which bumps the generation counter. The
 * caller passes the generation back to IstekBitti when a request ends, and results from an older
 * generation are dropped. At most three requests are made per path and serial, one at a time.
 */
using System;
using System.Collections.Generic;
using TelraTro.CallerId;

namespace ArayanNumara {

public sealed class ImzaYolDefteri
{
    [Flags] public enum Islem { Yok = 0, Temizle = 1, Iste = 2, Degerlendir = 4 }
    string _yol;
    string _seri;
    int _deneme;
    int _nesil;   // Sifirla artırır; eski isteğin sonucu yazılamaz
    bool _isteniyor;
    bool _bitti;
    bool _ucusta;                   // istek şu an işte (başarılı veya değil)
    string _dize;
    public int Nesil { get { return _nesil; } }
    public int Deneme { get { return _deneme; } }
    public string Dize { get { return _dize; } }
    public bool Isteniyor { get { return _isteniyor; } }
    public bool Ucusta { get { return _ucusta; } }
    public string Seri { get { return _seri; } }
    /// <summary>
    /// Uses tam true with no seen paths, so a missing device always clears a tracked path.
    /// </summary>
    public Islem Tur(bool bulundu, string yol, string seri, string urun, ushort bcd,
        bool istenebilir) { return Tur(bulundu, yol, seri, urun, bcd, istenebilir, true, null); }
    /// <summary>
    /// Temizle can combine with Iste or Degerlendir when a new path or serial arrives in the same
    /// poll.
    /// </summary>
    public Islem Tur(bool bulundu, string yol, string seri, string urun, ushort bcd,
        bool istenebilir, bool tam, ICollection<string> gorulen)
    {
        Islem Islem = Islem.Yok;
        if (!bulundu || string.IsNullOrEmpty(yol))
        {
            // With tam false, or with the tracked path still in gorulen, a missing device keeps
            // its state.
            if ((_yol != null)
                && (tam && !Goruldu(gorulen, _yol))) { Sifirla(); return Islem.Temizle; }
            return Islem.Yok;
        }
        if (_yol == null || !string.Equals(_yol, yol, StringComparison.OrdinalIgnoreCase))
        {
            if (_yol != null) Islem = Islem.Temizle;
            Sifirla();
            _yol = yol;
            _seri = seri;
        }
        else if (seri != null && !string.Equals(seri, _seri, StringComparison.Ordinal))
        {
            // On the same path, a first serial is adopted. A different serial replaces the state
            // only if it passes SeriOk, so a malformed read is ignored.
            if (_seri == null) _seri = seri;
            else if (Dogrulama.SeriOk(seri))
            {
                Islem = Islem.Temizle;
                Sifirla();
                _yol = yol;
                _seri = seri;
            }
        }
        if (_seri == null) return Islem;
        // Sifirla leaves _ucusta set, so after a reset no new request starts until the old one
        // reports through IstekBitti.
        if (_bitti || _isteniyor || _ucusta) return Islem;
        if (istenebilir)
        {
            if (_deneme >= 3) return Islem;
            _deneme++;
            _isteniyor = true;
            _ucusta = true;
            return Islem | Islem.Iste;
        }
        // When no request can be made, a device that passes the product check with bcd below 336
        // and not 9 is evaluated once and then marked finished.
        if (CidDevice.UrunP890N(urun != null, urun) && bcd < 336 && bcd != 9)
        {
            _bitti = true;
            return Islem | Islem.Degerlendir;
        }
        return Islem;
    }
    /// <summary>
    /// Returns true when the outcome is final: either a string arrived or the third attempt failed.
    /// A null result before that returns false, and the next Tur can request again.
    /// </summary>
    public bool IstekBitti(int nesil, string dize)
    {
        _ucusta = false;
        if (nesil != _nesil) return false;   // Sifirla olmuş, sonuç değersiz
        _isteniyor = false;
        if (dize != null)
        {
            _dize = dize;
            _bitti = true;
            return true;
        }
        if (_deneme >= 3) { _bitti = true; return true; }
        return false;
    }
    void Sifirla()
    {
        _yol = null;
        _seri = null;
        _deneme = 0;
        _isteniyor = false;
        _bitti = false;
        _dize = null;
        _nesil++;
    }
    static bool Goruldu(ICollection<string> gorulen, string yol)
    {
        if (gorulen == null) return false;
        foreach (var g in gorulen)
            if (string.Equals(g, yol, StringComparison.OrdinalIgnoreCase)) return true;
        return false;
    }
}
public sealed class CihazImzaSonucu
{
    public string Seri;
    public CihazImza Durum;
    /// <summary>
    /// -1 means no key number, the same value kk has when none was parsed.
    /// </summary>
    public int Anahtar = -1;
    public string Ayrinti;
    public ushort Bcd;
}
public sealed class ButunlukSonucu
{
    public string Kod;
    public ListeSonucu Liste;
    public string Ayrinti;
}
}
