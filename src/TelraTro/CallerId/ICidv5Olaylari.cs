using System.Runtime.InteropServices;

namespace TelraTro.CallerId
{
    /// <summary>
    /// CIDv5 surucusunun olay arayuzu; Cidv5Surucu bu GUID ile baglanti noktasina abone olur.
    /// </summary>
    [ComVisible(true)]
    [Guid("B6A36C9A-2DC9-4CEF-AF6E-D6DDD2F91CC4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ICidv5Olaylari
    {
        [DispId(1)]
        void OnCreate();

        [DispId(2)]
        void OnCallerID(string DeviceID, string Line, string PhoneNumber, string DateTime, string OtherText);

        [DispId(3)]
        void OnSignalA(string L1, string L2, string L3, string L4, string L5, string L6, string L7, string L8);
    }
}
