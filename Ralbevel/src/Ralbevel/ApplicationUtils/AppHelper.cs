/*
 * Gathers product metadata from entry-assembly attributes and an optional install.xml beside the
 * executable. From that data it derives one per-user registry key and one data subfolder name,
 * which the rest of the class builds on. The singleton constructor does this once, and the
 * registry getters and setters, the data-folder helpers, tracing setup and the profile copy all
 * reuse the resulting registryPath, appDataSubDir and the open HKCU key. Tracing is configured by
 * SetTracing, either from explicit arguments or from the command line and registry, and Tracer
 * creates it lazily on first use. Help lookup picks a localized CHM or PDF next to the executable,
 * and a nested type creates shared data folders with access rules for local users.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using Ralbevel.Commandline;
using Ralbevel.Exceptions;
using Ralbevel.TraceListener;
using Microsoft.Win32;
using System.Xml;

namespace Ralbevel.ApplicationUtils
{
    public class AppHelper
    {
        /// <summary>
        /// The constructor runs when the type is first touched, so an exception it throws, such as
        /// the missing upgrade code, reaches callers wrapped in a TypeInitializationException
        /// rather than as the original type.
        /// </summary>
        public static readonly AppHelper Instance = new AppHelper();

        private string company;
        private string shortCompanyName;
        private string title;
        private string productID;
        private string copyright;
        private string trademark;
        private string registryPath;
        private string appDataSubDir;
        private string installerVersion;
        private string setupVersion;
        private string setupUpgradeCode;
        /// <summary>
        /// Opened writable once in the constructor and shared by all setters; SetRegistryValue
        /// never closes it, only the finalizer does.
        /// </summary>
        private RegistryKey currentUserRegistryKey;

        private AppHelper()
        {
            AssemblyCompanyAttribute attrCompany = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetEntryAssembly(), typeof(AssemblyCompanyAttribute));
            if (attrCompany != null)
            {
                company = attrCompany.Company;
                // Strips the legal-form suffixes by plain substring replacement and trims the
                // rest, e.g. "Example GmbH" becomes "Example".
                shortCompanyName = attrCompany.Company.Replace(@"GmbH", "").Replace(@"UG", "").Replace(@"AG", "").Trim();
            }
            AssemblyTitleAttribute attrTitle = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetEntryAssembly(), typeof(AssemblyTitleAttribute));
            if (attrTitle != null)
            {
                title = attrTitle.Title;
            }
            AssemblyDescriptionAttribute attrDescription = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetEntryAssembly(), typeof(AssemblyDescriptionAttribute));
            if (attrDescription != null)
            {
                productID = attrDescription.Description;
            }
            AssemblyCopyrightAttribute attrCopyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetEntryAssembly(), typeof(AssemblyCopyrightAttribute));
            if (attrCopyright != null)
            {
                copyright = attrCopyright.Copyright;
            }
            else if (!string.IsNullOrWhiteSpace(shortCompanyName))
            {
                 copyright = string.Format("Copyright © {0} {1}", DateTime.Now.Year.ToString(), shortCompanyName);
            }
            AssemblyTrademarkAttribute attrTrademark = (AssemblyTrademarkAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetEntryAssembly(), typeof(AssemblyTrademarkAttribute));
            if (attrTrademark != null)
            {
                trademark = attrTrademark.Trademark;
            }

            // The attribute's upgrade code is only a starting value: a readable SetupUpgradeCode
            // in install.xml below replaces it.
            AssemblySetupUpgradeCode attrAssemblySetupUpgradeCode = (AssemblySetupUpgradeCode)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetEntryAssembly(), typeof(AssemblySetupUpgradeCode));
            if (attrAssemblySetupUpgradeCode != null)
            {
                setupUpgradeCode = attrAssemblySetupUpgradeCode.SetupUpgradeCode;
            }

            // install.xml is optional. Each value is read in its own try, so a missing node
            // (SelectSingleNode returns null and .Value then throws) only logs and leaves that
            // field as it was, while a malformed file is caught by the outer handler.
            string text = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "install.xml");
            if (File.Exists(text))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(text);
                    XmlElement nodes = doc.DocumentElement;
                    if (nodes != null)
                    {
                        try
                        {
                            installerVersion = nodes.SelectSingleNode("/InstallData/Version/@Value").Value;
                        }
                        catch (Exception exxI)
                        {
                            Trace.WriteLine(string.Format("Couldn't get version: {0}", exxI.Message), "Ralbevel.Common.AppHelper");
                        }
                        try
                        {
                            setupVersion = nodes.SelectSingleNode("/InstallData/SetupVersion/@Value").Value;
                        }
                        catch (Exception exxI)
                        {
                            Trace.WriteLine(string.Format("Couldn't get SetupVersion: {0}", exxI.Message), "Ralbevel.Common.AppHelper");
                        }
                        try
                        {
                            setupUpgradeCode = nodes.SelectSingleNode("/InstallData/SetupUpgradeCode/@Value").Value;
                        }
                        catch (Exception exxI)
                        {
                            Trace.WriteLine(string.Format("Couldn't get SetupUpgradeCode: {0}", exxI.Message), "Ralbevel.Common.AppHelper");
                        }
                    }
                }
                catch (Exception exxE)
                {
                    Trace.WriteLine(string.Format("Couldn't get property from install.xml: {0}", exxE.Message), "Ralbevel.Common.AppHelper");
                }
            }

            // Each feature case overwrites registryPath and appDataSubDir, so when several
            // features are listed the last one decides. Example: company "Example GmbH", title "My
            // App", productID "X1" with USE_PRODUCTID_FOR_SETTINGS gives Software\Example\MyApp_X1
            // and folder Example\MyApp_X1; without features it is Software\Example\My App, keeping
            // the space.
            AssemblyUseFeaturesAttribute attrUseFeatures = (AssemblyUseFeaturesAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetEntryAssembly(), typeof(AssemblyUseFeaturesAttribute));
            if (attrUseFeatures != null && attrUseFeatures.UseFeatures != null && attrUseFeatures.UseFeatures.Length > 0)
            {
                var titleclean = (string)null;
                foreach (USE_FEATURES feature in attrUseFeatures.UseFeatures)
                {
                   switch (feature)
                    {
                        case USE_FEATURES.USE_PRODUCTID_FOR_SETTINGS:
                            titleclean = title.Replace(" ", "");
                            registryPath = string.Format(@"Software\{0}\{1}_{2}", shortCompanyName, titleclean, productID);
                            appDataSubDir = Path.Combine(shortCompanyName, string.Format(@"{0}_{1}", titleclean, productID));
                            break;
                        case USE_FEATURES.USE_PRODUCTCODE_FOR_SETTINGS:
                            titleclean = title.Replace(" ", "");
                            // The upgrade-code layout requires a non-blank code from the attribute
                            // or install.xml; otherwise construction fails with
                            // MissingComponentException.
                            if (string.IsNullOrWhiteSpace(setupUpgradeCode))
                            {
                                throw new MissingComponentException("install.xml", ActionType.OfferRepairAndOrUpdateFromBugreport);
                            }
                            registryPath = string.Format(@"Software\{0}\{1}_{2}", shortCompanyName, titleclean, setupUpgradeCode);
                            appDataSubDir = Path.Combine(shortCompanyName, string.Format(@"{0}_{1}", titleclean, setupUpgradeCode));
                            break;
                        default:
                            registryPath = string.Format(@"Software\{0}\{1}", shortCompanyName, title);
                            appDataSubDir = Path.Combine(shortCompanyName, title);
                            break;
                    }
                }
            }
            else
            {
                registryPath = string.Format(@"Software\{0}\{1}", shortCompanyName, title);
                appDataSubDir = Path.Combine(shortCompanyName, title);
            }
            // Opens the product key writable and creates it on first run, so the setters can write
            // without further checks.
            currentUserRegistryKey = Registry.CurrentUser.OpenSubKey(registryPath, true);
            if (currentUserRegistryKey == null)
            {
                currentUserRegistryKey = Registry.CurrentUser.CreateSubKey(registryPath);
            }
            if (currentUserRegistryKey == null)
            {
                currentUserRegistryKey = Registry.CurrentUser.CreateSubKey(registryPath);
            }
        }

        /// <summary>
        /// Releases the shared HKCU key; there is no Dispose, so the key stays open for the
        /// lifetime of the instance.
        /// </summary>
        ~AppHelper()
        {
            if (currentUserRegistryKey != null)
            {
                currentUserRegistryKey.Close();
            }
        }

        public string ProductTitle => title;

        public string ProductID => productID;

        public string ProductManufacturer => company; 

        public string ProductCopyright => copyright;

        public string ProductTrademark => trademark;

        /// <summary>
        /// ProductVersion and SetupVersion come only from install.xml and are null when the file or
        /// its node is missing.
        /// </summary>
        public string ProductVersion => installerVersion;

        public string SetupVersion => setupVersion;

        public string SetupUpgradeCode => setupUpgradeCode;

        public string RegistryPath => registryPath;

        /// <summary>
        /// Recomputed on each call from the current special-folder location plus appDataSubDir; the
        /// folder is not created here.
        /// </summary>
        public string ApplicationDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appDataSubDir);
     
        public string CommonApplicationDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appDataSubDir);
     

        #region RunAtStartup
        /// <summary>
        /// Autostart means a value named after ProductTitle exists under the HKCU Run key; the
        /// getter only tests that it is present, not whether the stored path matches this
        /// executable.
        /// </summary>
        public bool RunAtWindowsStartup
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    if (key == null) return false;
                    if (key.GetValue(this.ProductTitle) == null)
                        return false;
                    return true;
                }
            }
            set
            {
                // Setting true writes the entry assembly's path. Setting false deletes the value,
                // and with throwOnMissingValue false this does nothing if the value is absent. If
                // the Run key cannot be opened, the assignment is ignored.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                    if (key != null)
                        if (value == true)
                            key.SetValue(this.ProductTitle, Assembly.GetEntryAssembly().Location);
                        else
                            key.DeleteValue(this.ProductTitle, false);
            }
        }
        #endregion

        /// <summary>
        /// Replaces traceSource with a new source named after ProductTitle. An explicit log file
        /// skips all lookup, while a blank one is resolved from the command line or registry as
        /// below. Any exception resets traceSource to null and returns false, so callers such as
        /// Tracer can retry with another path.
        /// </summary>
        public bool SetTracing(SourceLevels LogLevel, string sLogFile, TraceOptions traceOptions = TraceOptions.None, long nFileSizeInBytes = 0)
        {
            try
            {
                traceSource = new TraceSource(this.ProductTitle, LogLevel);
                // A "log" key with a valid path uses that path. A "log" key with an invalid or
                // missing value uses ProductTitle.log in the common Logs folder, created if
                // needed. Without a "log" key the Settings\LogFile string is used, checked in HKLM
                // before HKCU; if that is also absent, no file listener is added.
                if (sLogFile.IsNullOrWhiteSpace())
                {
                    ParametersParser argsParser = new ParametersParser(null);

                    if (argsParser.HasKey("log"))
                    {
                        if (argsParser.HasKeyAndValue("log"))
                        {
                            if (!argsParser.GetFirstParameterOrDefault("log").Value.IsValidPath())
                                sLogFile = System.IO.Path.Combine(this.GetCommonProgramDataFolder("Logs", true), System.IO.Path.ChangeExtension(ProductTitle, ".log"));
                            else
                                sLogFile = argsParser.GetFirstParameterOrDefault("log").Value;
                        }
                        else
                            sLogFile = System.IO.Path.Combine(this.GetCommonProgramDataFolder("Logs", true), System.IO.Path.ChangeExtension(ProductTitle, ".log"));
                    }
                    else
                        sLogFile = this.GetRegistryString("Settings", "LogFile", null, new RegistryKey[] { Microsoft.Win32.Registry.LocalMachine, Microsoft.Win32.Registry.CurrentUser });


                    if (argsParser.HasKeyAndValue("loglevel"))
                    {
                        var strLogLevel = argsParser.GetFirstParameterOrDefault("loglevel").Value;
                        int outValue = -1;
                        if (int.TryParse(strLogLevel, out outValue))
                        {
                            traceSource.Switch.Level = (SourceLevels)outValue;
                        }
                        else if (strLogLevel.ToUpper() == "A")
                        {
                            traceSource.Switch.Level = SourceLevels.All;
                        }
                        else if (strLogLevel.ToUpper() == "C")
                        {
                            traceSource.Switch.Level = SourceLevels.Critical;
                        }
                        else if (strLogLevel.ToUpper() == "E")
                        {
                            traceSource.Switch.Level = SourceLevels.Error;
                        }
                        else if (strLogLevel.ToUpper() == "W")
                        {
                            traceSource.Switch.Level = SourceLevels.Warning;
                        }
                        else if (strLogLevel.ToUpper() == "I")
                        {
                            traceSource.Switch.Level = SourceLevels.Information;
                        }
                        else
                        {
                            traceSource.Switch.Level = SourceLevels.Verbose;
                        }
                    }
                }
                if (!sLogFile.IsNullOrWhiteSpace())
                {
                    // Environment variables are expanded only when a % is present, e.g.
                    // %TEMP%\app.log; the directory is then created so the file stream can open
                    // the file.
                    if (sLogFile.Contains(@"%"))
                        sLogFile = Environment.ExpandEnvironmentVariables(sLogFile);

                    if (!string.IsNullOrEmpty(Path.GetDirectoryName(sLogFile)) && !Directory.Exists(Path.GetDirectoryName(sLogFile)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(sLogFile));
                    }
                    // A size of 0 means the configured size: Settings\LogFileSizeInBytes from
                    // HKLM, then HKCU, with a default of 1048576 bytes.
                    if (nFileSizeInBytes == 0)
                    {
                        nFileSizeInBytes = GetRegistryInt("Settings", "LogFileSizeInBytes", 1048576, new RegistryKey[] { Microsoft.Win32.Registry.LocalMachine, Microsoft.Win32.Registry.CurrentUser });
                    }
                    // The listener goes into this TraceSource's own listener collection, not
                    // Trace.Listeners, so the Trace.WriteLine calls elsewhere in this class are
                    // not written to it.
                    var TextWriterListener = new Ralbevel.TraceListener.TextWriterTraceListenerWithTime(new Ralbevel.TraceListener.FileStreamWithBackup(sLogFile, nFileSizeInBytes, 10, FileMode.Append) { CanSplitData = false });
                    TextWriterListener.TraceOutputOptions = traceOptions;
                    // Trace.AutoFlush is process-wide; with it on, TraceSource flushes its
                    // listeners after each event, so entries reach the file at once.
                    Trace.AutoFlush = true;
                    traceSource.Listeners.Add(TextWriterListener);
                }
                Trace.AutoFlush = true;
                string sLogLevel = "";
                // Produces the level name for the startup line; a combined value such as
                // Information|ActivityTracing matches no case and logs an empty name.
                switch (traceSource.Switch.Level)
                {
                    case SourceLevels.All:
                        sLogLevel = "All";
                        break;
                    case SourceLevels.Off:
                        sLogLevel = "Off";
                        break;
                    case SourceLevels.Critical:
                        sLogLevel = "Critical";
                        break;
                    case SourceLevels.Verbose:
                        sLogLevel = "Verbose";
                        break;
                    case SourceLevels.Error:
                        sLogLevel = "Error";
                        break;
                    case SourceLevels.ActivityTracing:
                        sLogLevel = "ActivityTracing";
                        break;
                    case SourceLevels.Warning:
                        sLogLevel = "Warning";
                        break;
                    case SourceLevels.Information:
                        sLogLevel = "Information";
                        break;
                    default:
                        break;
                }
                // Written at Information level, e.g. "My App started with loglevel Information.",
                // so the switch filters it out when the level is Error or stricter.
                traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("{0} started with loglevel {1}.", this.ProductTitle, sLogLevel));
            }
            catch (Exception exx)
            {
                // The exception itself is discarded; only the false result signals the failure.
                traceSource = null;
                return false;
            }
            return true;
        }

        private TraceSource traceSource;

        /// <summary>
        /// Creates the source lazily at Error level, trying ProductTitle.log in the common data
        /// path first and the per-user data path second. Because a file name is always passed,
        /// command-line and registry log settings are not consulted here. If both attempts fail,
        /// the property returns null.
        /// </summary>
        public TraceSource Tracer
        {
            get
            {
                if (traceSource == null)
                {
                    if (!SetTracing(SourceLevels.Error, System.IO.Path.Combine(this.CommonApplicationDataPath, this.ProductTitle) + @".log", TraceOptions.DateTime | TraceOptions.Timestamp, 1000000))
                    {
                        SetTracing(SourceLevels.Error, System.IO.Path.Combine(this.ApplicationDataPath, this.ProductTitle) + @".log", TraceOptions.DateTime | TraceOptions.Timestamp, 1000000);
                    }
                }
                return traceSource;
            }
        }

        /// <summary>
        /// Returns the path to a folder with the user's application data.
        /// </summary>
        /// <param name="subfolder">An optional subfolder.</param>
        /// <param name="create">"true" to create the folder.</param>
        /// <returns>The path to a folder with the user's application data.</returns>
        public string GetUserProgramDataFolder(string subfolder = null, bool create = false)
        {
            return GetFolderPath(Environment.SpecialFolder.ApplicationData, subfolder, create);
        }

        /// <summary>
        /// Returns the path to a folder with the common application data.
        /// </summary>
        /// <param name="subfolder">An optional subfolder.</param>
        /// <param name="create">"true" to create the folder.</param>
        /// <returns></returns>
        public string GetCommonProgramDataFolder(string subfolder = null, bool create = false)
        {
            return GetFolderPath(Environment.SpecialFolder.CommonApplicationData, subfolder, create);
        }
        /// <summary>
        /// Returns the path to the folder with the videos.
        /// </summary>
        /// <returns>The path to the video folder.</returns>
        public string GetCommonVideoFolder(string subfolder = null, bool create = false)
        {
            // Reads the "My Video" value from the HKCU Explorer Shell Folders key, creating that
            // key if it is missing. When the value is absent, it uses the Personal folder plus
            // "My Videos". The subfolder is appended and, on request, created.
            var defaultValue = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"My Videos");
            string path;
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders"))
                path = key.GetValue(@"My Video", defaultValue) as string;
            if (!subfolder.IsNullOrWhiteSpace())
                path = Path.Combine(path, subfolder);
            if (create && !Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }


        /// <summary>
        /// Returns the path to a folder.
        /// </summary>
        /// <param name="folder">The root folder.</param>
        /// <param name="subfolder">An optional subfolder.</param>
        /// <param name="create">"true" to create the folder.</param>
        /// <returns>The path to a folder.</returns>
        private string GetFolderPath(Environment.SpecialFolder folder, string subfolder = null, bool create = false)
        {
            // Rebuilds the product folder from the feature attribute rather than reusing
            // appDataSubDir. Each listed feature appends one segment, whereas the constructor
            // keeps only the last, so the results agree when a single feature is listed. Example:
            // CommonApplicationData, company "Example", title "My App", productID "X1", subfolder
            // "Logs" gives <root>\Example\MyApp_X1\Logs.
            string path = Path.Combine(Environment.GetFolderPath(folder), shortCompanyName);
            var attrUseFeatures = (AssemblyUseFeaturesAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetEntryAssembly(), typeof(AssemblyUseFeaturesAttribute));
            if (attrUseFeatures != null && attrUseFeatures.UseFeatures != null && attrUseFeatures.UseFeatures.Length > 0)
            {
                string subitem = null;
                foreach (USE_FEATURES feature in attrUseFeatures.UseFeatures)
                {
                    switch (feature)
                    {
                        case USE_FEATURES.USE_PRODUCTID_FOR_SETTINGS:
                            subitem = string.Format(@"{0}_{1}", title.Replace(" ", ""), this.ProductID);
                            path = Path.Combine(path, subitem);
                            break;
                        case USE_FEATURES.USE_PRODUCTCODE_FOR_SETTINGS:
                            subitem = string.Format(@"{0}_{1}", title.Replace(" ", ""), this.setupUpgradeCode);
                            path = Path.Combine(path, subitem);
                            break;
                        default:
                            path = Path.Combine(path, title);
                            break;
                    }
                }
            }
            else
            {
                path = Path.Combine(path, title);
            }
            if (!subfolder.IsNullOrWhiteSpace())
            {
                path = Path.Combine(path, subfolder);
            }
            // The directory is created only on request; an existing folder is left as it is.
            if (create)
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// Returns a value from the registry.
        /// </summary>
        /// <param name="key">The key to the value.</param>
        /// <param name="defaultValue">A default value for the case that the key does not exist.</param>
        /// <returns>The value as an object.</returns>
        private object GetRegistryValue(string section, string key, RegistryValueKind registryValueKind, object defaultValue = null, RegistryKey[] rootKeys = null)
        {
            // Roots are searched in the given order, HKCU alone by default, under
            // registryPath\section; Path.Combine inserts the backslash, and an empty section
            // yields the product key itself. The first root holding the value with the expected
            // kind wins. A wrong kind is logged and the next root is tried, and an exception on
            // one root is logged and skipped. Example: roots {HKLM, HKCU} with LogFile only in
            // HKCU returns the HKCU string.
            object ret = null;
            if(rootKeys == null)
                rootKeys = new RegistryKey[] { Microsoft.Win32.Registry.CurrentUser };

            string subKey = Path.Combine(registryPath, section);
            foreach (var rootKey in rootKeys)
            {
                try
                {
                    using (RegistryKey _subkey = rootKey.OpenSubKey(subKey))
                    {
                        if (_subkey != null && Array.IndexOf(_subkey.GetValueNames(), key) >= 0)
                        {
                            ret = _subkey.GetValue(key, defaultValue);
                            if (ret != null)
                            {
                                if (_subkey.GetValueKind(key) != registryValueKind)
                                {
                                    System.Diagnostics.Trace.WriteLine("inproper registryValueKind", "Ralbevel.Common.Registry " + Path.Combine(subKey, key));
                                    ret = null;
                                    continue;
                                }
                                break;
                            }
                        }
                    }
                }
                catch (Exception exxE)
                {
                    System.Diagnostics.Trace.WriteLine(exxE.Message, "Ralbevel.Common.Registry " + Path.Combine(subKey, key));
                }
            }
            if (ret == null)
                ret = defaultValue;
            return ret;
        }

        /// <summary>
        /// Sets a value to the registry.
        /// </summary>
        /// <param name="key">The key to the value.></param>
        /// <param name="value">The value ad an object.</param>
        private void SetRegistryValue(string section, string key, RegistryValueKind registryValueKind, object value)
        {
            // Writes only under the HKCU product key. A null section writes directly to it;
            // otherwise CreateSubKey opens or creates the section key, which is closed afterwards,
            // unlike the shared product key. Failures are only traced, so callers get no signal.
            try
            {
                RegistryKey _subkey = section == null ? currentUserRegistryKey : currentUserRegistryKey.CreateSubKey(section);
                try
                {
                    _subkey.SetValue(key, value, registryValueKind);
                }
                finally
                {
                    if (_subkey != null && _subkey != currentUserRegistryKey)
                        _subkey.Close();
                }
            }
            catch (Exception exxE)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Error={0} Key={1} value={2} -", exxE.Message, key, value), "Ralbevel.Common.Registry");
            }
        }

        /// <summary>
        /// Reads from HKCU only, because no root list is passed on.
        /// </summary>
        public string[] GetRegistryMultiString(string section, string key, string defaultValue = null)
        {
            return GetRegistryValue(section, key, RegistryValueKind.MultiString, defaultValue) as string[];
        }

        public bool ExistsInRegistryMultiString(string section, string key, string value)
        {
            // Sorts the copy it read so that BinarySearch, which uses the same default comparer,
            // can find the value; a missing value reads as null and gives false.
            var oldValue = GetRegistryMultiString(section, key);
            if (oldValue == null) return false;
            Array.Sort(oldValue);
            if (Array.BinarySearch(oldValue, value) >= 0) return true;
            return false;

        }

        public void AddRegistryMultiString(string section, string key, string value)
        {
            // The new value is appended after the existing entries are sorted. Storing ["b","a"]
            // and adding "c" writes ["a","b","c"], while adding "a" finds a match and writes
            // nothing. With no stored value, a one-element array is written.
            var oldValue = GetRegistryMultiString(section, key);
            if (oldValue != null)
            {
                Array.Sort(oldValue);
                if (Array.BinarySearch(oldValue, value) >= 0) return;
                Array.Resize(ref oldValue, oldValue.Length + 1);
                oldValue[oldValue.Length - 1] = value;
            }
            else
            {
                oldValue = new string[1];
                oldValue[0] = value;
            }
            SetRegistryValue(section, key, RegistryValueKind.MultiString, oldValue);
        }

        /// <summary>
        /// Returns a string value from the registry.
        /// </summary>
        /// <param name="rootKeyName">The registry root.</param>
        /// <param name="subKeyName">A subkey relativ to the product registry.</param>
        /// <param name="defaultValue">A default value for the case that the key does not exist.</param>
        /// <returns>The string value.</returns>
        public string GetRegistryString(string section, string key, string defaultValue = null, RegistryKey[] registryRoots = null)
        {
            return GetRegistryValue(section, key, RegistryValueKind.String, defaultValue, registryRoots) as string;
        }

        /// <summary>
        /// Sets a string value to the registry.
        /// </summary>
        /// <param name="rootKeyName">The registry root.</param>
        /// <param name="subKeyName">The subkey relativ to the product registry.</param>
        /// <param name="value">The string value.</param>
        public void SetRegistryString(string section, string key, string value)
        {
            SetRegistryValue(section, key, RegistryValueKind.String, value);
        }

        /// <summary>
        /// Returns an integer value from the registry.
        /// </summary>
        /// <param name="rootKeyName">The registry root.</param>
        /// <param name="subKeyName">A subkey relativ to the product registry.</param>
        /// <param name="defaultValue">A default value for the case that the key does not exist.</param>
        /// <returns>The integer value.</returns>
        public int GetRegistryInt(string section, string key, int defaultValue = 0, RegistryKey[] registryRoots = null)
        {
            // The (int) cast unboxes the result, so the stored value must be a DWORD; when nothing
            // matches, defaultValue supplies the boxed int.
            return (int)GetRegistryValue(section, key, RegistryValueKind.DWord, defaultValue, registryRoots);
        }
        public int GetRegistryIntInRange(string section, string key, int min, int max, int defaultValue = 0, RegistryKey[] registryRoots = null)
        {
            // Bounds are inclusive: with min 1 and max 10, a stored 12 returns defaultValue and a
            // stored 10 is returned as is. defaultValue itself is not checked against the range.
            int val = (int)GetRegistryValue(section, key, RegistryValueKind.DWord, defaultValue, registryRoots);
            if(val >= min && val <= max)
                return val;
            return defaultValue;
        }
        /// <summary>
        /// Sets an integer value to the registry.
        /// </summary>
        /// <param name="rootKeyName">The registry root.</param>
        /// <param name="subKeyName">The subkey relativ to the product registry.</param>
        /// <param name="value">The integer value.</param>
        public void SetRegistryInt(string section, string key, int value)
        {
            SetRegistryValue(section, key, RegistryValueKind.DWord, value);
        }

        /// <summary>
        /// Removes Forbidden Charakters from a filename
        /// </summary>
        /// <param name="fileName">The filename to clean</param>
        /// <returns>Filename without Forbidden Charakters</returns>
        public string RemoveInvalidFileNameChars(string fileName)
        {
            // Each invalid character is removed rather than replaced, e.g. "a:b?.txt" becomes
            // "ab.txt".
            foreach (char c in Path.GetInvalidFileNameChars()) 
                fileName = fileName.Replace(c.ToString(), "");
            return fileName;
        }

#pragma warning disable CS0618 // Typ oder Element ist veraltet
        /// <summary>
        /// Looks for &lt;entry assembly name&gt;_&lt;culture&gt;.&lt;ext&gt; in helpDirectory under
        /// the base directory, or in the base directory itself if that folder is missing; a null
        /// culture means the current UI culture. If that file is absent and a single file has the
        /// extension, that file is returned. With several, the first is the default, one containing
        /// "en-US" replaces it, and one containing the locale wins at once. No matching file gives
        /// an empty string.
        /// </summary>
        private string GetHelpFileFullName(CultureInfo cultureinfo, string helpDirectory, string helpFileExtension, bool bReturnBestMatch = false)
        {
            helpDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, helpDirectory);
            DirectoryInfo di = new DirectoryInfo(helpDirectory);
            if ((di == null) || (!di.Exists))
            {
                helpDirectory = AppDomain.CurrentDomain.BaseDirectory;
                di = new DirectoryInfo(helpDirectory);
            }
            string Locale = null;
            // Set only when a culture is passed and bReturnBestMatch is false; the final check
            // then rejects any path lacking the culture name, so an en-US fallback for de-DE
            // yields an empty string.
            bool returnbestmatch = false;
            if (cultureinfo == null)
            {
                Locale =  CultureInfo.CurrentUICulture.Name;
            }
            else
            {
                if (!bReturnBestMatch)
                    returnbestmatch = true;
                Locale = cultureinfo.Name;
            }
            // Example: entry assembly "App", culture de-DE and extension chm give App_de-DE.chm.
            string strChmFileName = System.Reflection.Assembly.GetEntryAssembly().GetName().Name + "_" + Locale + "." + helpFileExtension;
            string chmFile = Path.Combine(helpDirectory, strChmFileName);
            if (!File.Exists(chmFile))
            {
                FileInfo[] chms = di.GetFiles("*." + helpFileExtension);
                chmFile = null;
                if (chms.Length > 0)
                {
                    chmFile = chms[0].FullName;
                    if (chms.Length == 1)
                        return chmFile;
                    foreach (var item in chms)
                    {
                        if (item.Name.Contains("en-US"))
                            chmFile = item.FullName;
                        if (item.Name.Contains(Locale))
                        {
                            chmFile = item.FullName;
                            break;
                        }
                    }
                }
                else return string.Empty;
            }
            if (returnbestmatch && !chmFile.Contains(cultureinfo.Name))
                return string.Empty;
            return chmFile;
        }
        /// <summary>
        /// Calls the HELP file for the product.
        /// </summary>
        public void CallHelp(CultureInfo cultureinfo, string helpDirectory = @"Help", bool bReturnBestMatch = false)
        {
            // A null culture first tries an OnlineHelpURL string in the product key itself, HKCU
            // before HKLM. If one is found, it is started through the shell, start errors are
            // ignored, and the method returns without looking for files.
            string chmFile = null;
            if (cultureinfo == null)
            {
                string onlinehelp_url =  null;
                onlinehelp_url = Instance.GetRegistryString(@"", @"OnlineHelpURL", null, new RegistryKey[] { Microsoft.Win32.Registry.CurrentUser, Microsoft.Win32.Registry.LocalMachine });
                if (!string.IsNullOrWhiteSpace(onlinehelp_url))
                {
                    var process = new Process();
                    process.StartInfo.FileName = onlinehelp_url;
                    try
                    {
                        process.Start();
                    }
                    catch (Exception )
                    {
                    }
                    return;
                }
            }

            // A CHM is preferred, and a PDF is searched only when no CHM path came back. An empty
            // result fails File.Exists, so nothing opens and no message appears.
            chmFile = GetHelpFileFullName(cultureinfo, helpDirectory, "chm", bReturnBestMatch);
            if (chmFile.IsNullOrWhiteSpace())
                chmFile = GetHelpFileFullName(cultureinfo, helpDirectory, "pdf", bReturnBestMatch);
            try
            {
                if (File.Exists(chmFile))
                {
                    var process = new Process();
                    process.StartInfo.FileName = chmFile;
                    process.Start();
                }
            }
            catch (Exception exxE)
            {
                // Start failures are shown in a message box owned by the WPF main window, titled
                // with this library's assembly name rather than the entry assembly's.
                MessageBox.Show(Application.Current.MainWindow, exxE.Message, Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }


        private static void UpdateDirectory(DirectoryInfo source, DirectoryInfo target)
        {
            try
            {
                // The target is created before the source is read, so a missing source still
                // leaves an empty target and then fails with DirectoryNotFoundException, an
                // IOException.
                if (!Directory.Exists(target.FullName))
                {
                    Directory.CreateDirectory(target.FullName);
                }


                // Copy each file into it’s new directory.
                foreach (System.IO.FileInfo fi in source.GetFiles())
                {
                    // A file is copied only when the source is newer by UTC write time; a missing
                    // target file reports the earliest file time and is therefore always copied.
                    // Newer target files and files with no source counterpart are kept.
                    var targetfile = new System.IO.FileInfo(Path.Combine(target.ToString(), fi.Name));
                    if (targetfile == null || fi.LastWriteTimeUtc > targetfile.LastWriteTimeUtc)
                        fi.CopyTo(targetfile.FullName, true);
                }

                // Copy each subdirectory using recursion.
                foreach (System.IO.DirectoryInfo diSourceSubDir in source.GetDirectories())
                {
                    // CreateSubdirectory also returns an existing folder, so the recursion merges
                    // into subfolders already present.
                    System.IO.DirectoryInfo nextTargetSubDir =
                        target.CreateSubdirectory(diSourceSubDir.Name);
                    UpdateDirectory(diSourceSubDir, nextTargetSubDir);
                }
            }
            catch(IOException ioe)
            {
                Trace.WriteLine(string.Format("Error updating directory: {0}", ioe.Message), "Ralbevel.ApplicationUtils.AppHelper");
                // IOExceptions are logged here and passed on so the caller can map them; other
                // exceptions pass through unlogged.
                throw ioe;
            }
        }
        /// <summary>
        /// Updates an sub-directory of the ApplicationData of the user by copying all newer files fom same sub-directory in CommonApplicationData
        /// </summary>
        /// <param name="sProfileDir">The name of the directory that should be updated relativ to the ApplicationData / CommonApplicationData</param>
        /// <returns>0 if successful, -1 if an IOException occurs, -2 in all other cases</returns>
                    
        
        public static int UpdateUserProfilesFolder(string sProfileDir)
        {

            // Copies from <CommonApplicationData>\<product folder>\sProfileDir to the matching
            // per-user folder, e.g. with sProfileDir "Profiles". It returns -1 for any
            // IOException, including a missing source folder, and -2 for anything else, such as
            // UnauthorizedAccessException, which is not an IOException.
            var commondir = new System.IO.DirectoryInfo(System.IO.Path.Combine(AppHelper.Instance.CommonApplicationDataPath, sProfileDir));
            var localdir = new System.IO.DirectoryInfo(System.IO.Path.Combine(AppHelper.Instance.ApplicationDataPath, sProfileDir));
            try
            {

                UpdateDirectory(commondir, localdir);


            }
            catch (IOException ioe)
            {
                Trace.WriteLine(string.Format("Error updating profiles directory: {0}", ioe.Message), "Ralbevel.ApplicationUtils.AppHelper");
                return -1;
            }
            catch (Exception exxe)
            {
                Trace.WriteLine(string.Format("Error updating profiles directory: {0}", exxe.Message), "Ralbevel.ApplicationUtils.AppHelper");
                return -2;
            }
            
            return 0;
        }


        /// <summary>
        /// Get the version of an ASSEMBLY in the GAC
        /// </summary>
        /// <param name="assemblyname">The name of the assembly as it appears in the GAC</param>
        /// <returns>The version of the assembly</returns>
        public static System.Version GetGACVersion(string assemblyname)
        {
            System.Version version = new System.Version(0, 0, 0, 0);
            AppDomain NewDomain = null;
            try
            {

                AppDomainSetup setup = new AppDomainSetup();
                setup.ApplicationBase = System.Environment.CurrentDirectory;
                setup.DisallowBindingRedirects = false;
                setup.DisallowCodeDownload = true;
                setup.SandboxInterop = true;
                setup.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

                NewDomain = AppDomain.CreateDomain("AD #2", null, setup);
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(NewDomain.Load(assemblyname).Location);
                System.Diagnostics.Trace.WriteLine(info.FileVersion.ToString() + " (" + info.FileDescription + ")");

                version = new Version(info.FileVersion);
            }

            catch (Exception exx)
            {
                AppHelper.Instance.Tracer?.TraceEvent(TraceEventType.Error, (int)ErrorCodesSourceManager.General, exx.Message);
            }
            finally
            {
                if (NewDomain != null)
                    AppDomain.Unload(NewDomain);
            }
            return version;

        }
    #region class: CommonApplicationData
    /// <summary>
    /// Represents a folder to store the common application data.
    /// </summary>
        public class CommonApplicationData
        {
            /// <summary>
            /// A path to a folder with the common application data.
            /// </summary>
            private static readonly string directory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            /// <summary>
            /// A subfolder that represents the application name.
            /// </summary>
            private string applicationFolder;

            /// <summary>
            /// A subfolder that represents the company name.
            /// </summary>
            private string companyFolder;

            /// <summary>
            /// The two-argument form passes false, so only the company folder receives the Users
            /// access rule.
            /// </summary>
            public CommonApplicationData(string companyFolder,string applicationFolder)
                :this(companyFolder, applicationFolder, false)
                {
                }
	         
        /// <summary>
        /// Folders are created during construction; the path properties afterwards only combine
        /// strings and never check that the folders exist.
        /// </summary>
        public CommonApplicationData(string companyFolder, string applicationFolder, bool allUsers)
                {
                this.applicationFolder = applicationFolder;
                this.companyFolder = companyFolder;
                CreateFolders(allUsers);
                }

            /// <summary>
            /// Gets the path to the application data folder.
            /// </summary>
            /// <remarks>
            /// The application data folder is a subfolder of the company folder.
            /// </remarks>
            public string ApplicationFolderPath
            {
                get
                {
                    return Path.Combine(this.CompanyFolderPath, applicationFolder);
                }
            }

            /// <summary>
            /// Gets the path to the company folder.
            /// </summary>
            public string CompanyFolderPath
            {
                get
                {
                    // directory is read once, when the nested type is initialized.
                    return Path.Combine(directory, companyFolder);
                }
            }

            /// <summary>
            /// Access rules are added only to folders created here, so existing folders keep their
            /// ACLs. The company folder gives built-in Users Modify on that folder alone, since the
            /// rule has no inheritance flags. With allUsers, the application folder's rule is
            /// ContainerInherit, ObjectInherit and InheritOnly, so it applies to files and
            /// subfolders created inside but not to the folder itself.
            /// </summary>
            private void CreateFolders(bool allUsers)
            {
                SecurityIdentifier sidUsers;
                    sidUsers = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                
                if (!Directory.Exists(CompanyFolderPath))
                {
                    DirectoryInfo di = Directory.CreateDirectory(CompanyFolderPath);
                        DirectorySecurity acl = di.GetAccessControl();
                        var accessrule = new FileSystemAccessRule(sidUsers, FileSystemRights.Modify, AccessControlType.Allow);
                        bool modified;
                        acl.ModifyAccessRule(AccessControlModification.Add, accessrule, out modified);
                        di.SetAccessControl(acl);
                }

                if (!Directory.Exists(ApplicationFolderPath))
                {
                    DirectoryInfo di = Directory.CreateDirectory(ApplicationFolderPath);

                    if (allUsers)
                    {
                        DirectorySecurity acl = di.GetAccessControl();
                        var accessrule = new FileSystemAccessRule(sidUsers, FileSystemRights.Modify, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                        bool modified;
                        acl.ModifyAccessRule(AccessControlModification.Add, accessrule, out modified);
                        di.SetAccessControl(acl);
                    }
                }
            }

            /// <summary>
            /// Gets the path.
            /// </summary>
            /// <returns>The path.</returns>
            /// <remarks>Calling this method is equivalent to accessing the ApplicationFolderPath property directly.</remarks>
            public override string ToString()
            {
                return this.ApplicationFolderPath;
            }
        }

    #endregion
#pragma warning restore CS0618 // Typ oder Element ist veraltet
    }
}
