using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using System.Threading;
using IP2ViewModel;
using Microsoft.Win32;
using Xunit;

namespace PhotoBoost.Tests
{
    /// <summary>
    /// The transform list that IP2JobViewModel writes for the preview, the original and the save.
    /// The images view model holds the main Window and a list of IP2ImageViewModel (WriteableBitmap
    /// fields), so it does not load under Mono, and the job view model's constructor drives it.
    /// The job view model is therefore made without its constructor and given the two defaults
    /// that constructor sets which the list reads (optimise on, rotation on), then the values
    /// MainWindow takes from the settings. The list is traced through AppHelper, which reads the
    /// product from the entry assembly, so the jobs run in a domain whose entry assembly carries
    /// one, as PhotoBoost.exe does.
    /// </summary>
    public class ImageJobTests
    {
        [Theory]
        [InlineData("defaults", "<natural-enhance ahe-scope=\"1\" enhance-intensity=\"1\" balance-intensity=\"1.0\"/>")]
        [InlineData("strengths", "<natural-enhance ahe-scope=\"1.5\" enhance-intensity=\"1\" balance-intensity=\"0.45\"/>|<natural-enhance ahe-scope=\"1\" enhance-intensity=\"0.4\" balance-intensity=\"0\"/>")]
        [InlineData("comma culture", "<natural-enhance ahe-scope=\"1.5\" enhance-intensity=\"1\" balance-intensity=\"0.45\"/>")]
        [InlineData("rotate right, left", "<natural-enhance ahe-scope=\"1\" enhance-intensity=\"1\" balance-intensity=\"1.0\"/><rotate angle=\"270\"/>|<rotate angle=\"270\"/>|<rotate angle=\"270\"/>||<rotate angle=\"0\"/>")]
        [InlineData("new image", "|<rotate angle=\"0\"/>")]
        public void JobForTheSettings(string settings, string expected)
        {
            Assert.Equal(expected, InProductDomain(settings));
        }

        static IP2JobViewModel Job(bool autos, int optimize, int color)
        {
            var job = (IP2JobViewModel)FormatterServices.GetUninitializedObject(typeof(IP2JobViewModel));
            job.OptimizeIsEnabled = true;
            job.RotateIsEnabled = true;
            job.AutoOptimizeIsEnabled = autos;
            job.AutoColorIsEnabled = autos;
            job.OptimizeValue = optimize;
            job.ColorValue = color;
            return job;
        }

        public static class Probe
        {
            public static void Run()
            {
                string result;
                try
                {
                    IP2JobViewModel job = Job(true, 100, 100);
                    switch ((string)AppDomain.CurrentDomain.GetData("settings"))
                    {
                        case "defaults":
                            result = job.GetCurrentJob();
                            break;
                        case "strengths":
                            result = Job(false, 150, 45).GetCurrentJob() + "|" + Job(false, 40, 0).GetCurrentJob();
                            break;
                        case "comma culture":
                            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                            result = Job(false, 150, 45).GetCurrentJob();
                            break;
                        case "rotate right, left":
                            job.RotateRightCommand.Execute(null);
                            result = job.GetCurrentJob() + "|" + job.GetCurrentJob(true) + "|" + job.GetCurrentJobForOriginalImage();
                            job.RotateLeftCommand.Execute(null);
                            result += "|" + job.GetCurrentJob(true) + "|" + job.GetCurrentJobForOriginalImage();
                            break;
                        default:
                            job.RotateValue = 90;
                            job.Cut(1, 2, 30, 40);
                            job.Reset();
                            result = job.GetCurrentJob(true) + "|" + job.GetCurrentJobForOriginalImage();
                            break;
                    }
                }
                catch (Exception e)
                {
                    result = e.GetBaseException().ToString();
                }
                AppDomain.CurrentDomain.SetData("result", result);
            }
        }

        static string InProductDomain(string settings)
        {
            string company = "PhotoBoostTests" + Guid.NewGuid().ToString("N");
            string folder = Path.Combine(Path.GetTempPath(), company);
            Directory.CreateDirectory(folder);
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("JobProbe"), AssemblyBuilderAccess.Save, folder);
            builder.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyCompanyAttribute).GetConstructors()[0], new object[] { company }));
            builder.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyTitleAttribute).GetConstructors()[0], new object[] { "JobProbe" }));
            var type = builder.DefineDynamicModule("JobProbe.exe", "JobProbe.exe").DefineType("Program", TypeAttributes.Public);
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            ILGenerator il = main.GetILGenerator();
            il.Emit(OpCodes.Call, typeof(Probe).GetMethod(nameof(Probe.Run)));
            il.Emit(OpCodes.Ret);
            type.CreateType();
            builder.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            builder.Save("JobProbe.exe");

            var domain = AppDomain.CreateDomain("JobProbe", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                domain.SetData("settings", settings);
                domain.ExecuteAssembly(Path.Combine(folder, "JobProbe.exe"));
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
    }
}
