using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Threading;
using IP2ViewModel;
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
            Assert.Equal(expected, ProductDomain.Run(Probe.Run, settings));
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
                    switch ((string)AppDomain.CurrentDomain.GetData("job"))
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
    }
}
