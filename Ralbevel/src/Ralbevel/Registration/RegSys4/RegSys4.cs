using Ralbevel.ApplicationUtils;
using Ralbevel.ClassFactory2;
using Ralbevel.Localization;
using Interop.EMRegSys44;
using System;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

namespace Ralbevel.Registration.RegSys4
{
    public sealed class RegSys4 : ComObject, IDisposable
    {
        /// <summary>
        /// Specifies the current state of the application.
        /// </summary>
        public enum ApplicationState
        {
            UNREGISTERED = 0,
            FREE_DEMO = 1,
            FREE_DEMO_EXPIRED = 2,
            REGISTERED_DEMO = 3,
            REGISTERED_DEMO_EXPIRED = 4,
            FREE_TRIAL = 5,
            FREE_TRIAL_EXPIRED = 6,
            REGISTERED_TRIAL = 7,
            REGISTERED_TRIAL_EXPIRED = 8,
            FULL = 9,
            FULL_EXPIRED = 10,
            BETA = 11,
            BETA_EXPIRED = 12,
            PURE_FEATURE = 13,
            PURE_FEATURE_EXPIRED = 14,
            SUBSCRIPTION = 15,
            SUBSCRIPTION_EXPIRED = 16,
            PRESS = 17,
            PRESS_EXPIRED = 18,
            PREACTIVATED = 19,
            PREACTIVATED_EXPIRED = 20,
        }

        /// <summary>
        /// Notifier type indicates the requested service type.
        /// </summary>
        public enum NotifierType
        {
            SERVICE = 0, // Get infos about installed services.
            UPGRADE = 1, // Get infos about available upgrades.
            PLUGIN = 2  // Get plugin updates for the requested app.
        }

        private EMRegSys _RegSys;
        private ComObject.LibraryModule _EMRegSys44Module;

        // private constructor: creates the engine as RegSys does; without it every licence is refused
        private RegSys4()
        {
            try
            {
                IClassFactory2 cf = null;
                try
                {
                    cf = CoGetClassObject(typeof(EMRegSysClass).GUID, CLSCTX.CLSCTX_INPROC_SERVER, IntPtr.Zero, typeof(IClassFactory2).GUID) as IClassFactory2;
                }
                catch (COMException e)
                {
                    AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Error, 0, e.Message);
                    _EMRegSys44Module = ComObject.LibraryModule.LoadModule("EMRegSys44.dll");
                    cf = GetClassFactory2(_EMRegSys44Module, typeof(EMRegSysClass).GUID);
                }

                string applicationInstances = cf.RequestLicKey(0);
                string header = "{00000000-0000-0000-0000-000000000000}_LICENSE_HEADER_PLACEHOLDER_";
                string licKey = "";
                for (int i = 0, j = 0; i < header.Length; i++, j++)
                {
                    if (j >= applicationInstances.Length)
                        j = 0;
                    licKey += header.Substring(i, 1) + applicationInstances.Substring(j, 1);
                }

                _RegSys = (EMRegSys)cf.CreateInstanceLic(null, null, typeof(EMRegSys).GUID, licKey);
            }
            catch (Exception e)
            {
                AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Critical, 0, e.Message);
                Trace.WriteLine(e.Message);
                throw new Exceptions.MissingComponentException("EMRegSys44.dll", Exceptions.ActionType.OfferRepairAndOrUpdateFromBugreport);
            }
        }

        public static RegSys4 Instance
        {
            get { return Nested.instance; }
        }

        /// <summary>
        /// Gets the a value indicating the current state of the application.
        /// </summary>
        public ApplicationState AppState => GetApplicationState();


        /// <summary>
        /// Executes application defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Evaluates conditions for application state, named licenses, feature licenses and static values
        /// </summary>
        /// <param name="sCondition"> The condition string to evaluate</param>
        /// <returns>true if the condition is valid, otherwise false</returns>
        public bool EvaluateCondition(string sCondition)
        {
            bool bValue = false;

            if (sCondition.Trim().ToUpper() == "TRUE" || sCondition.Trim() == "1")
                bValue = true;
            else if (sCondition.Trim().ToUpper() == "FALSE" || sCondition.Trim() == "0")
                bValue = false;
            else
            {
                if (sCondition.Contains("ApplicationState"))
                {
                    sCondition = Regex.Replace(sCondition, @"\bApplicationState\b",
                        match =>
                        {
                            return GetApplicationState().ToString();
                        });
                    sCondition = sCondition.ReplaceEnumNamesWithValues(typeof(ApplicationState));
                }

                if (sCondition.Contains("IsSubscriptionActive"))
                {
                    sCondition = Regex.Replace(sCondition, @"\bIsSubscriptionActive\b",
            match =>
            {
                return IsSubscriptionActive().ToString();
            });
                }

                if (sCondition.Contains("GetFeatureRunsAvailable"))
                {
                    sCondition = Regex.Replace(sCondition, @"\bGetFeatureRunsAvailable\b\((.+)\)",
                        match =>
                        {
                            if (match.Groups.Count == 2)
                            {
                                string feature = match.Groups[1].Value;
                                return GetFeatureRunsAvailable(feature).ToString();
                            }
                            return "0";
                        });
                }
                if (sCondition.Contains("IsFeatureAvailable"))
                {
                    sCondition = Regex.Replace(sCondition, @"\bIsFeatureAvailable\b\((.+)\)",
                        match =>
                        {
                            if (match.Groups.Count == 2)
                            {
                                string feature = match.Groups[1].Value;
                                return IsFeatureAvailable(feature).ToString();
                            }
                            return "false";
                        });
                }
                if (sCondition.Contains("IsNamedLicenseAvailable"))
                {
                    sCondition = Regex.Replace(sCondition, @"\bIsNamedLicenseAvailable\b\((.+)\)",
                        match =>
                        {
                            if (match.Groups.Count == 2)
                            {
                                string sLicenseName = match.Groups[1].Value;
                                return IsNamedLicenseAvailable(sLicenseName).ToString();
                            }
                            return "false";
                        });
                }
                DataTable table = new DataTable();
                if (table != null)
                {
                    try
                    {
                        bool.TryParse(table.Compute(sCondition, "").ToString(), out bValue);
                    }
                    catch (Exception ex)
                    {
                        AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Error, 0, ex.Message);
                        bValue = false;
                    }
                }
            }

            return bValue;
        }

        /// <summary>
        /// Returns an XML Document as string which contains information about the sales partner or the sales manager.
        /// </summary>
        /// <returns></returns>
        public string GetUpdateInfoXML()
        {
            try
            {
                return _RegSys.GetUpdateInfoXML();
            }
            catch (COMException)
            {
            }
            catch (Exception)
            {
            }
            return string.Format("<root created=\"{0}\" version=\"1.0\"><Result>E_FAIL</Result></root>", string.Format("{0:s}", DateTime.Now));
        }

        /// <summary>
        /// Returns an XML Document as string which contains entire news for the latest 3 month.
        /// </summary>
        /// <returns></returns>
        public string GetNewsXML()
        {
            string sLCID = TranslationManager.Instance.CurrentLanguage.LCID.ToString();
            try
            {
                return _RegSys.GetNewsXML(ref sLCID, 3);
            }
            catch (COMException)
            {
                return string.Format("<root created=\"{0}\" version=\"1.0\"><Result>E_FAIL</Result></root>", string.Format("{0:s}", DateTime.Now));
            }
            catch (Exception)
            {
                return string.Format("<root created=\"{0}\" version=\"1.0\"><Result>E_FAIL</Result></root>", string.Format("{0:s}", DateTime.Now));
            }
        }

        /// <summary>
        /// Returns an XML Document as string which contains available named licenses information
        /// </summary>
        /// <returns></returns>
        public string GetAvailableLicenseInfoXML()
        {
            try
            {
                return _RegSys.GetAvailableLicenseInfoXML();
            }
            catch (COMException ex)
            {
                return string.Format("<root created=\"{0}\" version=\"1.0\"><Result>E_FAIL</Result><Message>{1:s}</Message></root>", string.Format("{0:s}", DateTime.Now), ex.Message);
            }
            catch (Exception ex)
            {
                return string.Format("<root created=\"{0}\" version=\"1.0\"><Result>E_FAIL</Result><Message>{1:s}</Message></root>", string.Format("{0:s}", DateTime.Now), ex.Message);
            }
        }

        /// <summary>
        /// Checks if a named license is available
        /// </summary>
        /// <param name="sLicenseName"></param>
        /// <returns></returns>
        public bool IsNamedLicenseAvailable(string sLicenseName)
        {
            double nLicenseAvailable = 0;
            bool bRetVal = false;
            try
            {
                nLicenseAvailable = _RegSys.IsNamedLicenseAvailable(ref sLicenseName);

                var now = DateTime.Now;

                if ((int)(nLicenseAvailable % 100) == now.Day)
                    if ((int)((nLicenseAvailable / 1000000) % 100) == now.Month)
                        bRetVal = ((int)((nLicenseAvailable / 100) % 100)) > 0;

            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);

            }

            return bRetVal;
        }

        /// <summary>
        /// Returns a XML Document as string which contains information about the Pixology update service.
        /// </summary>
        /// <returns></returns>
        public string GetServiceNotifier()
        {
            try
            {
                return _RegSys.RequestService(ERequestType.eReqService);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
        }

        /// <summary>
        /// Returns a XML Document as string which contains information about the Pixology application update.
        /// </summary>
        /// <returns></returns>
        public string GetUpgradeNotifier()
        {
            try
            {
                return _RegSys.RequestService(ERequestType.eReqUpgrade);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
        }

        /// <summary>
        /// Returns a XML Document as string which contains information about the Pixology plugin update.
        /// </summary>
        /// <returns></returns>
        public string GetPluginNotifier()
        {
            try
            {
                return _RegSys.RequestService(ERequestType.eReqPlugin);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
        }

        /// <summary>
        /// Returns a XML Document as string which contains information about the state of the license after evaluation.
        /// </summary>
        /// <returns></returns>
        public string GetLicenseInfoXML()
        {
            string result = string.Empty;

            try
            {
                result = _RegSys.GetLicenseInfoXML();
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Get the build version number reported by the registration component.
        /// </summary>
        /// <returns></returns>
        public string GetBuildVersion()
        {
            string result = string.Empty;

            try
            {
                result = _RegSys.GetBuildVersion();
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return result;

        }

        /// <summary>
        /// Chieck feature infos. 
        /// </summary>
        /// <param name="sFeature"></param>
        /// <returns></returns>
        public int GetFeatureInfo(string sFeature)
        {
            double nAllowedTotal = 0;
            int nNoOfAllowed = 0;

            try
            {
                string InfoType = "ALLOWED_COUNT";
                nAllowedTotal = _RegSys.GetFeatureInfo(ref sFeature, ref InfoType);

                var now = DateTime.Now;

                if ((int)(nAllowedTotal % 100) == now.Day)
                    if ((int)((nAllowedTotal / 1000000) % 100) == now.Month)
                        nNoOfAllowed = (int)((nAllowedTotal / 100) % 100);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return nNoOfAllowed;
        }


        /// <summary>
        /// Returns a XML Document as string which contains information about available driver updates.
        /// </summary>
        /// <returns></returns>
        private string getDriversUpdateInfoXML(string sLocalDriverInfoXML)
        {
            string sResult;

            try
            {
                sResult = sLocalDriverInfoXML;

                sResult = _RegSys.GetDriversUpdateInfo(ref sResult);
                return sResult;
            }
            catch (COMException ex)
            {
                Trace.WriteLine(string.Format("Error Code is : {0}. Error message is : {1}", ex.ErrorCode, ex.Message));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("StackTrace:\n{0}", ex.StackTrace));
            }
            return string.Format("<root created=\"{0}\" version=\"1.0\"><Result>E_FAIL</Result></root>", string.Format("{0:s}", DateTime.Now));
        }


        /// <summary>
        /// Returns a XML Document as string which contains information about the device driver.
        /// </summary>
        /// <param name="sDriverPK"></param>
        /// <returns></returns>
        public string GetDriverDownloadInfoXML(string sDriverPK)
        {
            string sResult;

            try
            {
                sResult = sDriverPK;

                sResult = _RegSys.GetDriverDownloadURL(ref sResult);
                return sResult;
            }
            catch (COMException ex)
            {
                Trace.WriteLine(string.Format("Error Code is : {0}. Error message is : {1}", ex.ErrorCode, ex.Message));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("StackTrace:\n{0}", ex.StackTrace));
            }
            return string.Format("<root created=\"{0}\" version=\"1.0\"><Result>E_FAIL</Result></root>", string.Format("{0:s}", DateTime.Now));
        }

        /// <summary>
        /// Return base64encoded XML string with translations for given class
        /// </summary>
        /// <param name="sClass"></param>
        /// <returns></returns>
        public string GetTranslations(string sClass)
        {
            string sResult = string.Empty;
            try
            {

                sResult = _RegSys.GetTranslations(ref sClass);

            }
            catch (Exception)
            {
                throw;
            }
            return sResult;
        }


        /// <summary>
        /// Returns the current state of the application.
        /// </summary>
        /// <returns>ApplicationState</returns>
        public ApplicationState GetApplicationState()
        {
            var now = DateTime.Now;
            var result = ApplicationState.UNREGISTERED;
            double nState = 0;
            try
            {
                nState = _RegSys.GetApplicationState();
                if ((int)(nState % 100) == now.Day)
                    if ((int)((nState / 1000000) % 100) == now.Month)
                    {
                        result = (ApplicationState)(int)((nState / 100) % 100);
                    }
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Removes the license (key) file from the local system.
        /// </summary>
        public void RemoveLicenseFile()
        {
            try
            {
                _RegSys.RemoveLicenseFile();
            }
            catch (COMException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the license (key) file from the local system.
        /// </summary>
        public int RemoveLicense()
        {
            double licenseRemoved = 0;
            try
            {
                licenseRemoved = _RegSys.RemoveLicenseFile();
            }
            catch (COMException)
            {
            }
            catch (Exception)
            {
            }
            return (int)licenseRemoved;
        }

        /// <summary>
        /// Pre-registers the serial number for the application. The input parameters consists of serial number and email address.
        /// </summary>
        /// <param name="sSerial"></param>
        /// <param name="sEmail"></param>
        /// <returns></returns>
        public string PreRegisterSerial(string sSerial, string sEmail)
        {
            string sKeyData = string.Empty;
            try
            {
                _RegSys.PreRegisterSerial(ref sSerial, ref sEmail, out sKeyData);
                GetApplicationState();
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            return sKeyData;
        }

        /// <summary>
        /// Registers the serial number using the valid license key file. 
        /// </summary>
        /// <param name="sSerial"></param>
        /// <returns></returns>
        public string RegisterSerial(string sSerial)
        {
            string sKeyData = string.Empty;
            try
            {
                _RegSys.RegisterSerial(ref sSerial, out sKeyData);
                GetApplicationState();
                OnAppStateChanged?.Invoke(this, new EventArgs());
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            return sKeyData;
        }

        /// <summary>
        /// Registers the feature number which should be available through the valid license key file.
        /// </summary>
        /// <param name="sFeatureName"></param>
        /// <param name="sFeatureUID"></param>
        /// <returns></returns>
        public bool RegisterFeatureUID(string sFeatureName, string sFeatureUID)
        {
            double nRetVal = 0;
            try
            {
                nRetVal = _RegSys.RegisterFeatureUID(ref sFeatureName, ref sFeatureUID);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            if ((int)nRetVal == 1) return true;

            return false;
        }

        /// <summary>
        /// Checks if the related feature number is available with the valid license key file. 
        /// </summary>
        /// <param name="sFeature"></param>
        /// <returns></returns>
        public bool IsFeatureAvailable(string sFeature)
        {
            double nFeatureAvailable;
            bool bRetVal = false; ;
            try
            {
                nFeatureAvailable = _RegSys.IsFeatureAvailable(ref sFeature);

                var now = DateTime.Now;

                if ((int)(nFeatureAvailable % 100) == now.Day)
                    if ((int)((nFeatureAvailable / 1000000) % 100) == now.Month)
                        bRetVal = ((int)((nFeatureAvailable / 100) % 100)) > 0;

            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return bRetVal;
        }

        /// <summary>
        /// Checks if the feature number passed as parameter is registered.
        /// </summary>
        /// <param name="sFeatureName"></param>
        /// <param name="sFeatureUID"></param>
        /// <returns></returns>
        public bool IsFeatureUIDRegistered(string sFeatureName, string sFeatureUID)
        {
            double nRetVal = 0;
            try
            {
                nRetVal = _RegSys.IsFeatureUIDRegistered(ref sFeatureName, ref sFeatureUID);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            if ((int)nRetVal == 1) return true;

            return false;
        }

        /// <summary>
        /// Checks the number of available instances for the feature passed as parameter.
        /// </summary>
        /// <param name="sFeatureName"></param>
        /// <returns></returns>
        public int GetNamedFeaturesAvailable(string sFeatureName)
        {
            double nRet = 0;
            try
            {
                nRet = _RegSys.GetNamedFeaturesAvailable(ref sFeatureName);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            return (int)nRet;
        }

        /// <summary>
        /// Checks the feature value passed as parameter with the valid license key file. 
        /// </summary>
        /// <param name="sFeatureName"></param>
        /// <param name="sTagName"></param>
        /// <returns></returns>
        public string GetNamedFeatureValues(string sFeatureName, string sTagName)
        {
            string sRet = "";
            try
            {
                sRet = _RegSys.GetNamedFeatureValues(ref sFeatureName, ref sTagName);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            return sRet;
        }

        /// <summary>
        /// Checks how many sessions has been used for the feature passed as parameter. 
        /// </summary>
        /// <param name="sFeatureName"></param>
        /// <returns></returns>
        public int GetFeatureRunsUsed(string sFeatureName)
        {
            double nRet = 0;
            try
            {
                nRet = _RegSys.GetFeatureRunsUsed(ref sFeatureName);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            return (int)nRet;
        }

        /// <summary>
        /// Checks the number of available instances for the feature passed as parameter.
        /// </summary>
        /// <param name="sFeatureName"></param>
        /// <returns></returns>
        public int GetNamedFeaturesTotal(string sFeatureName)
        {
            double nRet = 0;
            try
            {
                nRet = _RegSys.GetNamedFeaturesTotal(ref sFeatureName);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            return (int)nRet;
        }

        /// <summary>
        /// Returns the feature count of simple features: create count, render count, export count, print count, modify count, import count or connection count.
        /// if INFO detail level is only feature name the count of all available features of the feature name are counted and returned.
        /// </summary>
        /// <param name="feature"></param>
        /// <returns>int >= 0 for success otherwise -1</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public int GetFeatureCountTotal(string feature)
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.GetFeatureCountTotal(ref feature);

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000) % 100) == now.Month)
                        if ((int)((result % 1) * 10000) % 10000 - 456 == now.Year)
                            return (int)(result / 100) % 10;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Returns the available feature count of simple features: create count, render count, export count, print count, modify count, import count or connection count.
        /// if INFO detail level is only feature name the count of all features of the feature name are counted and returned.
        /// </summary>
        /// <param name="feature"></param>
        /// <returns>int >= 0 for success otherwise -1</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public int GetFeatureCountAvailable(string feature)
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.GetFeatureCountAvailable(ref feature);

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000) % 100) == now.Month)
                        if ((int)((result % 1) * 10000) % 10000 - 456 == now.Year)
                            return (int)(result / 100) % 10;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Decrements the feature count of simple feature by the given count.
        /// feature need to have called one of GetFeatureCountTotal and GetFeatureCountAvailable before.
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        /// <exception cref="RegSys4Exception"></exception>
        public int DecrementFeatureCount(string feature, int count)
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.DecrementFeatureCount(ref feature, count);

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000) % 100) == now.Month)
                        if ((int)((result % 1) * 10000) % 10000 - 456 == now.Year)
                            return (int)(result / 100) % 10;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Checks how many sessions are available for the feature passed as parameter. 
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        /// <exception cref="RegSys4Exception"></exception>
        public int GetFeatureRunsAvailable(string feature)
        {
            try
            {
                return (int)_RegSys.GetFeatureRunsAvailable(ref feature);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
        }

        /// <summary>
        /// Checks how many sessions has been used for the feature passed as parameter. 
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        /// <exception cref="RegSys4Exception"></exception>
        public int GetFeatureRunsTotal(string feature)
        {
            try
            {
                return (int)_RegSys.GetFeatureRunsTotal(ref feature);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
        }

        /// <summary>
        /// Decrements the runs of the feature when it is used.
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        /// <exception cref="RegSys4Exception"></exception>
        public int DecrementFeatureRuns(string feature, int count)
        {
            try
            {
                return (int)_RegSys.DecrementFeatureRuns(ref feature, count);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
        }

        /// <summary>
        /// Checks if the subscription is active. 
        /// </summary>
        /// <returns>True if the subscription is active otherwise irregular.</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public bool IsSubscriptionActive()
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.IsSubscriptionActive();

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        if ((int)((result / 100) % 100) == 1)
                            return true;

            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return false;
        }


        /// <summary>
        /// Returns the subscription ID from subscription license file.
        /// </summary>
        /// <returns>nil if failed otherwise subscription id</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public string GetSubscriptionId()
        {
            string result = "";
            try
            {
                result = _RegSys.GetSubscriptionId();
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return result;
        }


        /// <summary>
        /// Returns the subscription currency code from subscription license file. Following codes are possible:
        ///   VALUE CURRENCY
        ///    0 nil
        ///    1 EUR
        ///    2 USD
        /// </summary>
        /// <returns>VALUE CURRENCY, 0 nil 1 EUR 2 USD</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public string GetSubscriptionCurrency()
        {
            string result = "";
            try
            {
                result = _RegSys.GetSubscriptionCurrency();
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return result;
        }


        /// <summary>
        /// Returns the remaining days of subscription license. 
        /// </summary>
        /// <returns>integer >=0 for success otherwise -1</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public int GetRemainingSubscriptionDays()
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.GetRemainingSubscriptionDays();

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        return (int)((result / 100) % 10000);

            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return 0;
        }

        /// <summary>
        /// Returns the subscription starting from subscription license file.
        /// </summary>
        /// <returns>when failed return nil otherwise start date</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public DateTime? GetSubscriptionStartDate()
        {
            string result = null;
            try
            {
                result = _RegSys.GetSubscriptionStartDate();
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            if (result != null)
            {
                try
                {
                    return DateTime.Parse(result);
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

        }


        /// <summary>
        /// Returns the subscription ending from subscription license file. 
        /// </summary>
        /// <returns>when failed return nil otherwise end date</returns>
        public DateTime? GetSubscriptionEndDate()
        {
            string result = null;
            try
            {
                result = _RegSys.GetSubscriptionEndDate();
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            if (result != null)
            {
                try
                {
                    return DateTime.Parse(result);
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// If there is no quantity definition the function returns the subscription count.
        /// If there are more then one subscription at a quantity definition the function returns the sum of all subscriptions.
        /// </summary>
        /// <returns>total count for license</returns>
        public int GetSubscriptionQuantityTotal()
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.GetSubscriptionQuantityTotal();

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        return (int)((result / 100) % 100);

            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return 0;
        }

        /// <summary>
        /// Returns the available subscription count. If there are features defined the first available feature which is not blocked was taken
        /// and his end date is returned otherwise if there are only active licenses the end date of this license is returned.
        /// If there are no active licenses a end date of 0 and a available count of 0 are returned.
        /// </summary>
        /// <returns>available count for license</returns>
        public int GetSubscriptionQuantityAvailable()
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.GetSubscriptionQuantityAvailable();

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        return (int)((result / 100) % 100);

            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return 0;
        }

        /// <summary>
        /// Returns the end date from subscription quantity item.
        /// </summary>
        /// <param name="number"></param>
        /// <returns>nil if failed otherwise subscription end date</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public DateTime? GetSubscriptionQuantityEndDate(string number)
        {
            string result = null;
            try
            {
                result = _RegSys.GetSubscriptionQuantityEndDate(ref number);
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            if (result != null)
            {
                try
                {
                    return DateTime.Parse(result);
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Checks if it is allowed to remove the subscription quantity item by using the RemoveSusbscriptionQuantity method.
        /// </summary>
        /// <param name="number"></param>
        /// <returns>true if removable otherwise false</returns>
        public bool IsSubscriptionQuantityRemovable(string number)
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.IsSubscriptionQuantityRemovable(ref number);

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        if ((int)((result / 100) % 100) == 1)
                            return true;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Checks if the provided number is an existing subscription.
        /// </summary>
        /// <param name="number"></param>
        /// <returns>true if existing otherwise false</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public bool IsSubscriptionQuantityExisting(string number)
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.IsSubscriptionQuantityExisting(ref number);

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        if ((int)((result / 100) % 100) == 1)
                            return true;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Checks if the registration assigned to the number has been removed.
        /// If the registration was removed the number can not be activated anymore and the function returns true otherwise false.
        /// </summary>
        /// <param name="number"></param>
        /// <returns>true if removed otherwise false</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public bool IsSubscriptionQuantityRemoved(string number)
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.IsSubscriptionQuantityRemoved(ref number);

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        if ((int)((result / 100) % 100) == 1)
                            return true;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Reactivates a by user removed subscription quantity number (registration).
        /// </summary>
        /// <param name="number"></param>
        /// <returns>true if reactivating succeeded otherwise 0</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public bool ReactivateSubscriptionQuantity(string number)
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.ReactivateSubscriptionQuantity(ref number);

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        if ((int)((result / 100) % 100) == 1)
                            return true;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Returns all subscription quantity numbers separated by a semicolon. First returned number is the first number in list, second is the registered one etc.
        /// If there is one number empty (because not activated) the number has empty content.
        /// </summary>
        /// <returns>all quantity subscription numbers</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public string GetSubscriptionQuantityNumbers()
        {
            string result = "";
            try
            {
                result = _RegSys.GetSubscriptionQuantityNumbers();
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return result;
        }


        /// <summary>
        /// Returns all subscription quantity feature names separated by a semicolon
        /// </summary>
        /// <returns>all quantity subscription feature names</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public string GetSubscriptionQuantityFeatures()
        {
            string result = "";
            try
            {
                result = _RegSys.GetSubscriptionQuantityFeatures();
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return result;
        }


        /// <summary>
        /// Returns the price as string for a subscription quantity item.
        /// </summary>
        /// <param name="count"></param>
        /// <returns>price as string e.g. 29.99</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public string GetSubscriptionQuantityPrice(int count)
        {
            string result = "";
            try
            {
                double dCount = count;
                result = _RegSys.GetSubscriptionQuantityPrice(ref dCount);

            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Adds one or more subscription quantities (registrations) to currently used subscription license.
        /// </summary>
        /// <param name="count"></param>
        /// <returns>true if success otherwise false</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public bool AddSubscriptionQuantity(int count)
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                double dCount = count;
                result = _RegSys.AddSubscriptionQuantity(ref dCount);

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        if ((int)((result / 100) % 100) == 1)
                            return true;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Decrements subscription quantities (registrations) from currently used subscription license.
        /// </summary>
        /// <param name="count"></param>
        /// <returns>true if success otherwise false</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public bool DecrementSubscriptionQuantity(int count)
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                double dCount = count;
                result = _RegSys.DecrementSubscriptionQuantity(ref dCount);

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        if ((int)((result / 100) % 100) == 1)
                            return true;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Registers a subscription number assigned to a name.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="name"></param>
        /// <returns>true if registering succeeded otherwise false</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public bool RegisterSubscriptionQuantity(string number, string name)
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.RegisterSubscriptionQuantity(ref number, ref name);

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        if ((int)((result / 100) % 100) == 1)
                            return true;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Removes subscriptions quantity (registration) from currently used subscription license. Returns true if success otherwise false.
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public bool RemoveSusbscriptionQuantity(string number)
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.RemoveSusbscriptionQuantity(ref number);

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        if ((int)((result / 100) % 100) == 1)
                            return true;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return false;
        }


        /// <summary>
        /// Removes subscriptions quantities (registrations) from currently used subscription license. Returns true if success otherwise false.
        /// </summary>
        /// <param name="names"></param>
        /// <returns></returns>
        /// <exception cref="RegSys4Exception"></exception>
        public bool RemoveSusbscriptionQuantities(string[] names)
        {
            if (names == null || names.Length == 0) return false;

            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.RemoveSusbscriptionQuantities(names);

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        if ((int)((result / 100) % 100) == 1)
                            return true;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return false;
        }


        /// <summary>
        /// Cancels the subscription.
        /// </summary>
        /// <returns>true if success otherwise false</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public bool CancelSusbscription()
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.CancelSubscription();

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        if ((int)((result / 100) % 100) == 1)
                            return true;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return false;
        }


        /// <summary>
        /// Activates a subscription instance which has been removed before with method RemoveSusbscriptionQuantity.
        /// If there are no removed instances the functions returns -1 and no activation is done.
        /// </summary>
        /// <returns>true if success otherwise false</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public bool ActivateSusbscription()
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.ActivateSubscription();

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                        if ((int)((result / 100) % 100) == 1)
                            return true;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Returns the license starting date assigned to currently used license.
        /// </summary>
        /// <returns>start date of license or nil if failed</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public DateTime? GetLicenseStartDate()
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.GetLicenseStartDate();

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000 % 100)) == now.Month)
                    {
                        var day = (int)((result / 10000) % 100);
                        var month = (int)((result / 100) % 100);
                        var year = 2000 + (int)((result / 100000000) % 100);

                        if (year == 2001 && month == 14 && day == 66) return null;


                        return new DateTime(year, month, day);
                    }
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Returns the license ending date assigned to currently used license.
        /// </summary>
        /// <returns>end date of license or nil if failed</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public DateTime? GetLicenseEndDate()
        {
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.GetLicenseEndDate();

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000 % 100)) == now.Month)
                    {
                        var day = (int)((result / 10000) % 100);
                        var month = (int)((result / 100) % 100);
                        var year = 2000 + (int)((result / 100000000) % 100);

                        if (year == 2001 && month == 14 && day == 66) return null;


                        return new DateTime(year, month, day);
                    }
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return null;
        }


        /// <summary>
        /// Checks for remaining runtime of BÄTAÖ levels. 
        /// </summary>
        /// <returns>integer >=0 for success otherwise -1</returns>
        /// <exception cref="RegSys4Exception"></exception>
        public int? GetRemainingRuntimeDays()
        {
            int remainingDays = 0;
            DateTime now = DateTime.Now;
            double result = 0;
            try
            {
                result = _RegSys.GetRemainingRuntimeDays();

                if ((int)(result % 100) == now.Day)
                    if ((int)((result / 1000000) % 100) == now.Month)
                    {
                        remainingDays = (int)((result / 100) % 10000);
                    }
                if (result <= 3000000000000) return remainingDays;
            }
            catch (COMException ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }
            catch (Exception ex)
            {
                throw RegSys4Exception.GetRegSys4Error(ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Returns the local driver info
        /// </summary>
        public string DriversUpdateInfoXML
        {
            get
            {
                XmlSerializer serializer = new XmlSerializer(typeof(XmlDocument));

                using (var streamReader = new StreamReader(Path.Combine(AppHelper.Instance.CommonApplicationDataPath, @"Drivers.xml")))
                {
                    var root = (serializer.Deserialize(streamReader) as XmlDocument).DocumentElement;
                    var sbBuff = new StringBuilder();
                    var nodes = root.SelectNodes(@"/ArrayOfDriver/Driver");
                    sbBuff.Append("<drivers>");
                    foreach (XmlNode node in nodes)
                    {
                        sbBuff.Append("<drv>");
                        string di = node["di"].InnerXml;
                        sbBuff.AppendFormat(@"<di>{0}</di>", di);
                        string drvmfg = node["drvmfg"].InnerXml;
                        sbBuff.AppendFormat(@"<drvmfg>{0}</drvmfg>", drvmfg);
                        string drvprv = node["drvprv"].InnerXml;
                        sbBuff.AppendFormat(@"<drvprv>{0}</drvprv>", drvprv);
                        var hwnds = node.SelectNodes("hid");
                        foreach (XmlNode key in hwnds)
                        {
                            sbBuff.AppendFormat(@"<hid>{0}</hid>", key.InnerXml);
                        }
                        var cls = node.SelectNodes("cid");
                        foreach (XmlNode key in cls)
                        {
                            sbBuff.AppendFormat(@"<cid>{0}</cid>", key.InnerXml);
                        }
                        string drvdat = node["drvdat"].InnerText;
                        sbBuff.Append("</drv>");
                    }
                    sbBuff.Append("</drivers>");

                    return getDriversUpdateInfoXML(sbBuff.ToString());
                }
            }
        }

        /// <summary>
        /// New.
        ///
        /// Reports the install result of a device driver.
        ///
        /// if nInstallResult is 0 then the device driver has been successfully installed updated.
        /// </summary>
        /// <param name="sDriverID"></param>
        /// <param name="nInstallResult"></param>
        /// <param name="bRebootRequired"></param>
        /// <returns></returns>
        public bool SetDriverInstallResult(string sDriverID, int nInstallResult, bool bRebootRequired)
        {
            bool bResult = false;
            try
            {
                _RegSys.SetDriverInstallResult(ref sDriverID, nInstallResult, (bRebootRequired) ? 1 : 0);
                bResult = true;
            }
            catch (COMException ex)
            {
                Trace.WriteLine(string.Format("Error Code is : {0}. Error message is : {1}", ex.ErrorCode, ex.Message));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("StackTrace:\n{0}", ex.StackTrace));
            }
            return bResult;
        }

        /// <summary>
        /// New.
        ///
        /// Refreshes local drivers. Enumerates all hardware and updates local driver database.
        /// </summary>
        /// <returns></returns>
        public bool UploadDriversData()
        {
            bool bResult = false;
            try
            {
                _RegSys.UploadDriversData(0);
                bResult = true;
            }
            catch (COMException ex)
            {
                Trace.WriteLine(string.Format("Error Code is : {0}. Error message is : {1}", ex.ErrorCode, ex.Message));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("StackTrace:\n{0}", ex.StackTrace));
            }
            return bResult;
        }

        /// <summary>
        /// New.
        ///
        /// Refreshes local drivers. Enumerates all hardware and updates local driver database.
        /// </summary>
        /// <returns></returns>
        public string GetLocalDriverInfoAsync()
        {
            string result = "";

            try
            {
                _RegSys.GetLocalDriversInfoAsync(0);
            }
            catch (COMException ex)
            {
                Trace.WriteLine(string.Format("Error Code is : {0}. Error message is : {1}", ex.ErrorCode, ex.Message));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("StackTrace:\n{0}", ex.StackTrace));
            }
            return result;
        }

        public event EventHandler OnAppStateChanged;
        /// <summary>
        /// New.
        ///
        /// Occurs on start driver search
        /// </summary>
        public event DriverSearchStartEventHandler OnDriverSearchStartEvent;
        /// <summary>
        /// New.
        ///
        /// Occurs on stop driver search.
        /// </summary>
        public event DriverSearchStopEventHandler OnDriverSearchStopEvent;
        /// <summary>
        /// New.
        ///
        /// Occurs on driver search progress.
        /// </summary>
        public event DriverSearchProgressEventHandler OnDriverSearchProgressEvent;
        /// <summary>
        /// New.
        ///
        /// Occurs on driver info searched.
        /// </summary>
        public event DriverSearchDeviceInfoEventHandler OnDriverSearchDeviceInfoEvent;
        /// <summary>
        /// New.
        ///
        /// Occurs on driver search error.
        /// </summary>
        public event DriverSearchErrorEventHandler OnDriverSearchErrorEvent;

        private void OnDriverSearchStart(int lDeviceCount)
        {
            var e = new DriverSearchStartEventArgs(lDeviceCount);
            OnDriverSearchStartEvent?.Invoke(this, e);
        }

        private void OnDriverSearchStop(int hrCode)
        {
            var e = new DriverSearchStopEventArgs(hrCode);
            OnDriverSearchStopEvent?.Invoke(this, e);
        }

        private void OnDriverSearchDeviceInfo(int lDeviceIndex, int lDeviceCount, string bstrcDeviceInfo)
        {
            var e = new DriverSearchDeviceInfoEventArgs(lDeviceIndex, lDeviceCount, bstrcDeviceInfo);
            OnDriverSearchDeviceInfoEvent?.Invoke(this, e);
        }

        private void OnDriverSearchProgress(int lCurrentPosition, int lEndPosition, ref bool bCancel)
        {
            var e = new DriverSearchProgressEventArgs(lCurrentPosition, lEndPosition, ref bCancel);
            OnDriverSearchProgressEvent?.Invoke(this, e);
            bCancel = e.Cancel;
        }

        private void OnDriverSearchError(int hrCode, string strDescription)
        {
            var e = new DriverSearchErrorEventArgs(hrCode, strDescription);
            OnDriverSearchErrorEvent?.Invoke(this, e);
        }


        private void OnDriverSearchCancel(out bool bCancel)
        {
            bCancel = true;
        }


        public delegate void DriverSearchStartEventHandler(object sender, DriverSearchStartEventArgs e);

        public class DriverSearchStartEventArgs : EventArgs
        {
            private long m_lDeviceCount;

            public DriverSearchStartEventArgs(long lDeviceCount)
            {
                m_lDeviceCount = lDeviceCount;
            }
            public long DeviceCount { get { return m_lDeviceCount; } }
        }

        public delegate void DriverSearchStopEventHandler(object sender, DriverSearchStopEventArgs e);

        public class DriverSearchStopEventArgs : EventArgs
        {
            private long result_code;

            public DriverSearchStopEventArgs(long resultcode)
            {
                this.result_code = resultcode;
            }
            public long ResultCode { get { return result_code; } }
        }

        public delegate void DriverSearchDeviceInfoEventHandler(object sender, DriverSearchDeviceInfoEventArgs e);

        public class DriverSearchDeviceInfoEventArgs : EventArgs
        {
            private long m_lDeviceIndex;
            private long m_lDeviceCount;
            private string m_bstrcDeviceInfo;

            public DriverSearchDeviceInfoEventArgs(long lDeviceIndex, long lDeviceCount, string bstrcDeviceInfo)
            {
                m_lDeviceIndex = lDeviceIndex;
                m_lDeviceCount = lDeviceCount;
                m_bstrcDeviceInfo = bstrcDeviceInfo;
            }

            public long Index { get { return m_lDeviceIndex; } }
            public long DeviceCount { get { return m_lDeviceCount; } }
            public string DeviceInfo { get { return m_bstrcDeviceInfo; } }
        }

        public delegate void DriverSearchProgressEventHandler(object sender, DriverSearchProgressEventArgs e);

        public class ValueWrapper<T>
        {
            public T Value { get; set; } = default(T);
            public ValueWrapper() { }
            public ValueWrapper(T value) { this.Value = value; }

            public static implicit operator T(ValueWrapper<T> wrapper)
            {
                return wrapper == null ? default(T) : wrapper.Value;
            }

        }

        public class DriverSearchProgressEventArgs : EventArgs
        {
            private long m_lCurrentPosition;
            private long m_lEndPosition;
            private bool m_bCancel;
            private ValueWrapper<bool> m_bcancel = new ValueWrapper<bool>(false);

            public DriverSearchProgressEventArgs(long lCurrentPosition, long lEndPosition, ref bool bCancel)
            {
                m_lCurrentPosition = lCurrentPosition;
                m_lEndPosition = lEndPosition;
                m_bCancel = bCancel;
            }

            public long CurrentPosition { get { return m_lCurrentPosition; } }
            public long EndPosition { get { return m_lEndPosition; } }
            public bool Cancel { get { return m_bCancel; } set { m_bCancel = value; } }
        }

        public delegate void DriverSearchErrorEventHandler(object sender, DriverSearchErrorEventArgs e);

        public class DriverSearchErrorEventArgs : EventArgs
        {
            private long error_code;
            private string error_text;

            public DriverSearchErrorEventArgs(long errorcode, string errortext)
            {
                this.error_code = errorcode;
                this.error_text = errortext;
            }
            /// <summary>
            /// Error code.
            /// </summary>
            public long ErrorCode { get { return error_code; } }
            /// <summary>
            /// Error text message.
            /// </summary>
            public string ErrorText { get { return error_text; } set { error_text = value; } }

        }

        public delegate void DriverSearchCancelEventHandler(object sender, ref bool bCancel);

        private class Nested
        {
            static Nested()
            {
            }

            internal readonly static RegSys4 instance = new RegSys4();
        }
    }
}
