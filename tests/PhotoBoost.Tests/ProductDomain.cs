using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Microsoft.Win32;
using Ralbevel.ApplicationUtils;

namespace PhotoBoost.Tests
{
    /// <summary>
    /// AppHelper and RegSys read the product (title, company, id, demo days) from the entry
    /// assembly, so a job that reaches them runs in a domain whose entry assembly carries them, as
    /// PhotoBoost.exe does. The probe reads the job from the domain data "job" and leaves its answer
    /// in "result". The product's registry key and data folders are removed afterwards.
    /// </summary>
    static class ProductDomain
    {
        public static string Run(Action probe, string job)
        {
            string company = "PhotoBoostTests" + Guid.NewGuid().ToString("N");
            string folder = Path.Combine(Path.GetTempPath(), company);
            Directory.CreateDirectory(folder);
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ProductProbe"), AssemblyBuilderAccess.Save, folder);
            builder.SetCustomAttribute(Attribute<AssemblyCompanyAttribute>(company));
            builder.SetCustomAttribute(Attribute<AssemblyTitleAttribute>("ProductProbe"));
            builder.SetCustomAttribute(Attribute<AssemblyDescriptionAttribute>("PB1"));
            builder.SetCustomAttribute(Attribute<AssemblyEMRegSysFreeDemoDays>(3));
            builder.SetCustomAttribute(Attribute<AssemblyEMRegSysRegisteredDemoDays>(7));
            var type = builder.DefineDynamicModule("ProductProbe.exe", "ProductProbe.exe").DefineType("Program", TypeAttributes.Public);
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            var il = main.GetILGenerator();
            il.Emit(OpCodes.Call, probe.Method);
            il.Emit(OpCodes.Ret);
            type.CreateType();
            builder.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            builder.Save("ProductProbe.exe");

            var domain = AppDomain.CreateDomain("ProductProbe", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                domain.SetData("job", job);
                domain.ExecuteAssembly(Path.Combine(folder, "ProductProbe.exe"));
                return (string)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + company, false);
                foreach (var data in new[] { Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.CommonApplicationData })
                {
                    string path = Path.Combine(Environment.GetFolderPath(data), company);
                    if (Directory.Exists(path))
                        Directory.Delete(path, true);
                }
            }
        }

        private static CustomAttributeBuilder Attribute<T>(object value)
        {
            return new CustomAttributeBuilder(typeof(T).GetConstructors()[0], new[] { value });
        }
    }
}
