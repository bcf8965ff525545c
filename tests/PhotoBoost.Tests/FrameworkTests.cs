using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Microsoft.Win32;
using Ralbevel.ApplicationUtils;
using Ralbevel.Commandline;
using Ralbevel.Exceptions;
using Ralbevel.Registration.RegSys;
using Ralbevel.Registration.RegSys4;
using Ralbevel.TraceListener;
using Xunit;

namespace PhotoBoost.Tests
{
    /// <summary>
    /// SyreFen's command-line parser (over the WELDALIO tokenizer), the rolling log stream and the
    /// licence wrapper without its engine.
    /// </summary>
    public class FrameworkTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PhotoBoostTests-" + Guid.NewGuid().ToString("N"));

        public FrameworkTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Theory]
        [InlineData("app.exe -log=\"C:\\My Logs\\a.log\" -loglevel=A", "log", "C:\\My Logs\\a.log")]
        [InlineData("app.exe -log=\"C:\\My Logs\\a.log\" -loglevel=A", "loglevel", "A")]
        [InlineData("app.exe   /LogLevel=W", "loglevel", "W")]
        [InlineData("app.exe -t=\"x \"\"q\"\" y\"", "t", "x \"q\" y")]
        [InlineData("app.exe -a=b=c", "a", "b=c")]
        [InlineData("app.exe -help", "help", null)]
        public void Parser_reads_switches_and_their_values(string commandLine, string key, string value)
        {
            var parser = new ParametersParser(commandLine);

            Assert.True(parser.HasKey(key));
            Assert.Equal(value != null, parser.HasKeyAndValue(key));
            Assert.Equal(value, parser.GetFirstParameterOrDefault(key).Value);
        }

        [Theory]
        [InlineData("app.exe log=x")]
        [InlineData("app.exe -logfile=x")]
        [InlineData("app.exe \"a -log=x\"")]
        public void Parser_finds_no_switch_that_is_not_one(string commandLine)
        {
            var parser = new ParametersParser(commandLine);

            Assert.False(parser.HasKey("log"));
            Assert.Null(parser.GetFirstParameterOrDefault("log"));
        }

        [Theory]
        [InlineData(false, 60, 60)]
        [InlineData(true, 20, 100)]
        public void Log_stream_rolls_over_at_its_size(bool canSplitData, int currentLength, int backupLength)
        {
            string log = Path.Combine(_folder, "app.log");
            File.WriteAllBytes(log, new byte[10]);

            using (var stream = new FileStreamWithBackup(log, 100, 10, FileMode.Append) { CanSplitData = canSplitData })
            {
                stream.Write(new byte[50], 0, 50);
                stream.Write(Enumerable.Repeat((byte)1, 60).ToArray(), 0, 60);
            }

            Assert.Equal(currentLength, File.ReadAllBytes(log).Length);
            Assert.All(File.ReadAllBytes(log), b => Assert.Equal(1, b));
            Assert.Equal(backupLength, File.ReadAllBytes(Path.Combine(_folder, "app.1.log")).Length);
        }

        [Theory]
        [InlineData("RegSys", "EMRegSys.dll")]
        [InlineData("RegSys4", "EMRegSys44.dll")]
        public void Licence_wrappers_refuse_when_the_licence_engine_is_absent(string wrapper, string component)
        {
            Assert.Equal(typeof(MissingComponentException).FullName + ": " + component, RunInProductDomain(wrapper));
        }

        [Fact]
        public void Registry_value_of_another_kind_reads_as_the_default()
        {
            Assert.Equal("42", RunInProductDomain("Registry"));
        }

        /// <summary>
        /// AppHelper and RegSys read the product (title, company, id, demo days) from the entry
        /// assembly, so the job runs in a domain whose entry assembly carries them, as
        /// PhotoBoost.exe does. Its registry key and data folders are removed afterwards.
        /// </summary>
        private string RunInProductDomain(string job)
        {
            string company = Path.GetFileName(_folder);
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ProductProbe"), AssemblyBuilderAccess.Save, _folder);
            builder.SetCustomAttribute(Attribute<AssemblyCompanyAttribute>(company));
            builder.SetCustomAttribute(Attribute<AssemblyTitleAttribute>("ProductProbe"));
            builder.SetCustomAttribute(Attribute<AssemblyDescriptionAttribute>("PB1"));
            builder.SetCustomAttribute(Attribute<AssemblyEMRegSysFreeDemoDays>(3));
            builder.SetCustomAttribute(Attribute<AssemblyEMRegSysRegisteredDemoDays>(7));
            var type = builder.DefineDynamicModule("ProductProbe.exe", "ProductProbe.exe").DefineType("Program", TypeAttributes.Public);
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            var il = main.GetILGenerator();
            il.Emit(OpCodes.Call, typeof(ProductProbe).GetMethod(nameof(ProductProbe.Run)));
            il.Emit(OpCodes.Ret);
            type.CreateType();
            builder.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            builder.Save("ProductProbe.exe");

            var domain = AppDomain.CreateDomain("ProductProbe", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                domain.SetData("job", job);
                domain.ExecuteAssembly(Path.Combine(_folder, "ProductProbe.exe"));
                return (string)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + company, false);
                foreach (var folder in new[] { Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.CommonApplicationData })
                {
                    string data = Path.Combine(Environment.GetFolderPath(folder), company);
                    if (Directory.Exists(data))
                        Directory.Delete(data, true);
                }
            }
        }

        private static CustomAttributeBuilder Attribute<T>(object value)
        {
            return new CustomAttributeBuilder(typeof(T).GetConstructors()[0], new[] { value });
        }

        public static class ProductProbe
        {
            public static void Run()
            {
                string result;
                try
                {
                    switch ((string)AppDomain.CurrentDomain.GetData("job"))
                    {
                        case "RegSys":
                            result = "licence state " + RegSys.Instance.RegState;
                            break;
                        case "RegSys4":
                            result = "licence state " + RegSys4.Instance.AppState;
                            break;
                        default:
                            AppHelper.Instance.SetRegistryString("Settings", "LogFileSizeInBytes", "1 MB");
                            result = AppHelper.Instance.GetRegistryInt("Settings", "LogFileSizeInBytes", 42).ToString();
                            break;
                    }
                }
                catch (Exception e)
                {
                    var missing = e.GetBaseException() as MissingComponentException;
                    result = e.GetBaseException().GetType().FullName + ": " + (missing != null ? missing.Component : e.GetBaseException().Message);
                }
                AppDomain.CurrentDomain.SetData("result", result);
            }
        }
    }
}
