// STAND-IN: interop declarations of the native licence engine EMRegSys44 (namespace
// Interop.EMRegSys44), which is not part of the source. Only the members that
// Ralbevel.Registration.RegSys4.RegSys4 calls are declared, with the signatures of its call sites.
// There is no engine behind them: the GUIDs below are placeholders, not the engine's, so creating the
// engine fails on every machine and RegSys4 ends in its own MissingComponentException. Every licence
// is refused; that is the stand-in.
using System.Runtime.InteropServices;

namespace Interop.EMRegSys44
{
    public enum ERequestType
    {
        eReqService = 0,
        eReqUpgrade = 1,
        eReqPlugin = 2
    }

    [ComImport, Guid("144F8263-C509-47EA-AA20-28F78CD4FCA1"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface EMRegSys
    {
        double GetApplicationState();
        string GetUpdateInfoXML();
        string GetNewsXML(ref string lcid, int months);
        string GetAvailableLicenseInfoXML();
        string GetLicenseInfoXML();
        string GetBuildVersion();
        string GetTranslations(ref string className);
        string RequestService(ERequestType requestType);
        double IsNamedLicenseAvailable(ref string licenseName);
        double RemoveLicenseFile();
        void PreRegisterSerial(ref string serial, ref string email, out string keyData);
        void RegisterSerial(ref string serial, out string keyData);
        double GetFeatureInfo(ref string feature, ref string infoType);
        double IsFeatureAvailable(ref string feature);
        double RegisterFeatureUID(ref string featureName, ref string featureUID);
        double IsFeatureUIDRegistered(ref string featureName, ref string featureUID);
        double GetNamedFeaturesAvailable(ref string featureName);
        double GetNamedFeaturesTotal(ref string featureName);
        string GetNamedFeatureValues(ref string featureName, ref string tagName);
        double GetFeatureRunsUsed(ref string featureName);
        double GetFeatureRunsAvailable(ref string feature);
        double GetFeatureRunsTotal(ref string feature);
        double DecrementFeatureRuns(ref string feature, int count);
        double GetFeatureCountTotal(ref string feature);
        double GetFeatureCountAvailable(ref string feature);
        double DecrementFeatureCount(ref string feature, int count);
        double IsSubscriptionActive();
        string GetSubscriptionId();
        string GetSubscriptionCurrency();
        double GetRemainingSubscriptionDays();
        string GetSubscriptionStartDate();
        string GetSubscriptionEndDate();
        double GetSubscriptionQuantityTotal();
        double GetSubscriptionQuantityAvailable();
        string GetSubscriptionQuantityEndDate(ref string number);
        double IsSubscriptionQuantityRemovable(ref string number);
        double IsSubscriptionQuantityExisting(ref string number);
        double IsSubscriptionQuantityRemoved(ref string number);
        double ReactivateSubscriptionQuantity(ref string number);
        string GetSubscriptionQuantityNumbers();
        string GetSubscriptionQuantityFeatures();
        string GetSubscriptionQuantityPrice(ref double count);
        double AddSubscriptionQuantity(ref double count);
        double DecrementSubscriptionQuantity(ref double count);
        double RegisterSubscriptionQuantity(ref string number, ref string name);
        double RemoveSusbscriptionQuantity(ref string number);
        double RemoveSusbscriptionQuantities(string[] numbers);
        double CancelSubscription();
        double ActivateSubscription();
        double GetLicenseStartDate();
        double GetLicenseEndDate();
        double GetRemainingRuntimeDays();
        string GetDriversUpdateInfo(ref string localDriverInfoXML);
        string GetDriverDownloadURL(ref string driverPK);
        void SetDriverInstallResult(ref string driverId, int installResult, int rebootRequired);
        void UploadDriversData(int reserved);
        void GetLocalDriversInfoAsync(int reserved);
    }

    /// <summary>
    /// The engine's class; RegSys4 only reads its GUID for CoGetClassObject.
    /// </summary>
    [Guid("DAAA8E5C-1D18-474C-A1DE-9A08C95BDFD2")]
    public class EMRegSysClass
    {
    }
}
