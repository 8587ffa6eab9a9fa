/// <summary>
/// Compile-time signing constants: entry counts and the minimum sequence number, parallel arrays
/// pairing device and version key numbers with their 72-byte ECS1 public key blobs, and three
/// 32-byte digests of older cards. Test is a false constant.
/// </summary>
internal static class ImzaAnahtarlari
{
    public const bool Test = false;

    public const int EnAzSira = 1;
    public const int CihazSayisi = 2;
    public const int SurumSayisi = 2;
    public const int EskiKartSayisi = 3;

    public static readonly byte[] CihazNo = { 1, 2 };
    // ECS1 acik anahtar bloblari (72 bayt); yer tutucu.
    public static readonly byte[][] CihazBlob = { new byte[72], new byte[72] };
    public static readonly byte[] SurumNo = { 17, 18 };

    // ECS1 acik anahtar bloblari (72 bayt); yer tutucu.
    public static readonly byte[][] SurumBlob = { new byte[72], new byte[72] };

    public static readonly byte[][] EskiKartOzeti =
    {
        new byte[]{28,27,160,200,60,62,46,194,43,145,59,125,14,25,37,83,107,105,131,60,181,75,187,156,43,8,113,38,69,236,230,59},
        new byte[]{37,201,179,20,103,57,62,190,201,37,194,4,107,55,150,218,97,38,129,142,144,211,69,40,71,192,74,102,195,87,200,168},
        new byte[]{210,252,215,12,81,50,205,107,250,200,85,65,5,220,129,94,212,185,227,8,9,122,83,166,75,140,25,19,224,74,150,216}
    };
}
