using System.Reflection;
using System.Resources;
using Ralbevel.ApplicationUtils;

// Read from the entry assembly: title, company, description (the product id), copyright and
// trademark by AppHelper and RegSys, the neutral language by TranslationManager, the demo days by
// RegSys. MainWindow and App.ConvertVersionNumber use parts 3 and 4 of the file version: 1.0.2.0
// gives version 2.0.
[assembly: AssemblyTitle("PhotoBoost")]
[assembly: AssemblyDescription("PhotoBoost")]
[assembly: AssemblyCompany("Obrotia")]
[assembly: AssemblyProduct("PhotoBoost")]
[assembly: AssemblyCopyright("Copyright © Obrotia")]
[assembly: AssemblyTrademark("")]
[assembly: NeutralResourcesLanguage("en-US")]
[assembly: AssemblyVersion("1.0.2.0")]
[assembly: AssemblyFileVersion("1.0.2.0")]
[assembly: AssemblyEMRegSysFreeDemoDays(3)]
[assembly: AssemblyEMRegSysRegisteredDemoDays(7)]
