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
            // RegSys reads its demo days and product id from the entry assembly, so it runs in a
            // domain whose entry assembly carries them, as PhotoBoost.exe does.
            string company = Path.GetFileName(_folder);
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("RegSysProbe"), AssemblyBuilderAccess.Save, _folder);
            builder.SetCustomAttribute(Attribute<AssemblyCompanyAttribute>(company));
            builder.SetCustomAttribute(Attribute<AssemblyTitleAttribute>("RegSysProbe"));
            builder.SetCustomAttribute(Attribute<AssemblyDescriptionAttribute>("PB1"));
            builder.SetCustomAttribute(Attribute<AssemblyEMRegSysFreeDemoDays>(3));
            builder.SetCustomAttribute(Attribute<AssemblyEMRegSysRegisteredDemoDays>(7));
            var type = builder.DefineDynamicModule("RegSysProbe.exe", "RegSysProbe.exe").DefineType("Program", TypeAttributes.Public);
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            var il = main.GetILGenerator();
            il.Emit(OpCodes.Call, typeof(RegSysProbe).GetMethod(nameof(RegSysProbe.Run)));
            il.Emit(OpCodes.Ret);
            type.CreateType();
            builder.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            builder.Save("RegSysProbe.exe");

            var domain = AppDomain.CreateDomain("RegSysProbe", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                domain.SetData("wrapper", wrapper);
                domain.ExecuteAssembly(Path.Combine(_folder, "RegSysProbe.exe"));
                Assert.Equal(typeof(MissingComponentException).FullName + ": " + component, domain.GetData("result"));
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

        public static class RegSysProbe
        {
            public static void Run()
            {
                string result;
                try
                {
                    result = "licence state " + ((string)AppDomain.CurrentDomain.GetData("wrapper") == "RegSys4" ? RegSys4.Instance.AppState.ToString() : RegSys.Instance.RegState.ToString());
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
