/*
 * Builds a short two-tone, 16-bit mono WAV in memory and plays it for an incoming call. When the
 * in-memory player is unavailable, it plays the system asterisk sound instead. Hazirla builds and
 * preloads the player, Cal builds it on demand, and Birak stops and disposes it.
 */
using System;
using System.IO;
using System.Media;

namespace ArayanNumara
{
    /// <summary>Arama geldi sesi. Dis dosya yok: bellekte uretilir.</summary>
    public static class Ses
    {
        static SoundPlayer _calar;
        static byte[] _wav;

        public static void Hazirla()
        {
            // Guarded by the byte array, not the player, so once the WAV exists a failed player is
            // not rebuilt and Cal uses the system sound.
            if (_wav != null) return;
            try
            {
                _wav = Uret();
                _calar = new SoundPlayer(new MemoryStream(_wav));
                _calar.Load(); // ilk calistirmada gecikme olmasin
            }
            catch { _calar = null; }
        }

        public static void Cal()
        {
            try
            {
                if (_calar == null) Hazirla();
                if (_calar != null) { _calar.Play(); return; }
            }
            catch { }

            try { SystemSounds.Asterisk.Play(); } catch { }
        }

        public static void Birak()
        {
            try { if (_calar != null) { _calar.Stop(); _calar.Dispose(); _calar = null; } } catch { }
        }

        // -------------------------------------------------- WAV uretimi (2 kisa ton)

        static byte[] Uret()
        {
            double[] frekans = { 880.0, 1174.7 };
            const int tonOrnek = 2866; // ~130 ms
            const int orneklemeHizi = 22050;

            int toplamOrnek = tonOrnek * frekans.Length;
            var mem = new MemoryStream();
            var w = new BinaryWriter(mem);

            // Two bytes per 16-bit sample: 2 tones of 2866 samples make 5732 samples, 11464 data
            // bytes and a RIFF size of 36 + 11464 = 11500.
            int veri = toplamOrnek * 2;
            w.Write(new[] { 'R', 'I', 'F', 'F' }); w.Write(36 + veri);
            w.Write(new[] { 'W', 'A', 'V', 'E' });
            w.Write(new[] { 'f', 'm', 't', ' ' }); w.Write(16);
            // PCM format 1 and one channel, then a byte rate of 22050 × 2 and a block alignment of
            // 2 for 16-bit mono.
            w.Write((short)1); w.Write((short)1);
            w.Write(orneklemeHizi); w.Write(orneklemeHizi * 2);
            w.Write((short)2); w.Write((short)16);
            w.Write(new[] { 'd', 'a', 't', 'a' }); w.Write(veri);

            for (int t = 0; t < frekans.Length; t++)
            {
                double f = frekans[t];
                for (int i = 0; i < tonOrnek; i++)
                {
                    double s = i / (double)orneklemeHizi;
                    // zarf runs from 0 to just under 1 across each tone; gain rises linearly over
                    // the first 2% (about 57 samples), then falls as (1 - zarf)^1.6 toward zero.
                    double zarf = (double)i / tonOrnek;
                    // Kisa acilis, yumusak sonum.
                    double adim = Math.Min(1.0, zarf / 0.02) * Math.Pow(1.0 - zarf, 1.6);
                    // The peak is 9000 out of the short's 32767, so the product never overflows.
                    short ornek = (short)(Math.Sin(2 * Math.PI * f * s) * adim * 9000);
                    w.Write(ornek);
                }
            }
            w.Flush();
            return mem.ToArray();
        }
    }
}
