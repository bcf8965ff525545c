// STAND-IN: interop declarations of the native licence engine EMRegSys.dll (type library
// EMRegSysLib), which is not part of the source. Only the members that Ralbevel.Registration.RegSys
// calls are declared, with the signatures of its call sites. There is no engine behind them: the
// GUIDs below are placeholders, not the engine's, so creating the engine fails on every machine and
// RegSys ends in its own MissingComponentException. Every licence is refused; that is the stand-in.
using System.Runtime.InteropServices;

namespace EMRegSysLib
{
    public enum ERequestType
    {
        RT_SERVICE = 0,
        RT_UPGRADE = 1,
        RT_PLUGIN = 2
    }

    [ComImport, Guid("F819CE00-8E53-4AB6-98EB-A45147BCBA58"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEMRegSys7
    {
        double GetProductStateEx(ref string productId, int maxFreeDemoDays, int maxRegisteredDemoDays);
        double GetRemainingUpdateDays(ref string productId);
        int GetMaxDemoDays(ref string productId, int maxFreeDemoDays);
        int GetProductRemainigDemoDays(ref string productId, int maxFreeDemoDays, int maxRegisteredDemoDays);
        double RegisterProduct(ref string serial, ref string productId);
        string GetUpdateURL(ref string productId);
        string RequestService(ref string productId, ERequestType requestType);
        double GetFeatureFlags(ref string productId);
        string GetUpdateInfoXML(ref string offers, ref string hashCodes);
        string GetNewsXML(ref string productId, ref string culture, int months);
    }

    /// <summary>
    /// The engine's class; RegSys only reads its GUID for CoGetClassObject.
    /// </summary>
    [Guid("D32BF3D3-7327-4658-B2B3-68F16A9C8390")]
    public class CoEMRegSysClass
    {
    }
}
