using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
        [InlineData("\"C:\\My App\\app.exe\" -log=x", "log", "x")]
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

        [Fact]
        public void Log_stream_rolls_over_at_its_size()
        {
            string log = Path.Combine(_folder, "app.log");
            File.WriteAllBytes(log, new byte[10]);

            using (var stream = new FileStreamWithBackup(log, 100, 10, FileMode.Append) { CanSplitData = false })
            {
                stream.Write(new byte[50], 0, 50);
                stream.Write(Enumerable.Repeat((byte)1, 60).ToArray(), 0, 60);
            }

            Assert.Equal(60, File.ReadAllBytes(log).Length);
            Assert.All(File.ReadAllBytes(log), b => Assert.Equal(1, b));
            Assert.Equal(60, File.ReadAllBytes(Path.Combine(_folder, "app.1.log")).Length);
        }

        [Theory]
        [InlineData("RegSys", "EMRegSys.dll")]
        [InlineData("RegSys4", "EMRegSys44.dll")]
        public void Licence_wrappers_refuse_when_the_licence_engine_is_absent(string wrapper, string component)
        {
            Assert.Equal(typeof(MissingComponentException).FullName + ": " + component, ProductDomain.Run(ProductProbe.Run, wrapper));
        }

        [Fact]
        public void Registry_value_of_another_kind_reads_as_the_default()
        {
            Assert.Equal("42", ProductDomain.Run(ProductProbe.Run, "Registry"));
        }

        [Fact]
        public void Tracing_opens_a_log_file_given_without_a_folder()
        {
            Assert.Equal("True", ProductDomain.Run(ProductProbe.Run, "Tracing"));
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
                        case "Tracing":
                            string log = Guid.NewGuid().ToString("N") + ".log";
                            result = AppHelper.Instance.SetTracing(SourceLevels.All, log).ToString();
                            if (File.Exists(log))
                            {
                                AppHelper.Instance.Tracer.Close();
                                File.Delete(log);
                            }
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
