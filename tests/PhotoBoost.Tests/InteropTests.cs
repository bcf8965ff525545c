using LORRONIX.ImageProcessor2;
using LORRONIX.ImageProcessor2.Interop;
using Xunit;

namespace PhotoBoost.Tests
{
    public class InteropTests
    {
        [Theory]
        [InlineData(@"C:\photos\holiday.jpg", ImageFileFormat.Jpeg)]
        [InlineData("scan.TIF", ImageFileFormat.Tiff)]
        [InlineData("camera.NEF", ImageFileFormat.Raw)]
        [InlineData("notes.txt", ImageFileFormat.Unknown)]
        [InlineData("no_extension", ImageFileFormat.Unknown)]
        public void FormatFollowsTheExtension(string path, ImageFileFormat expected)
        {
            Assert.Equal(expected, WPFInterop.GetFormatFromPath(path));
        }

        class Params : IParamsContainer
        {
            public string Key, Value;
            public void SetValue(string Key, string Value) { this.Key = Key; this.Value = Value; }
            public string GetValue(string Key) { return Key == this.Key ? Value : null; }
            public void RemoveAll() { }
            public IParamsContainer Clone() { return this; }
            public void SetReference(string Key, object Reference) { }
            public object GetReference(string Key) { return null; }
        }

        [Theory]
        [InlineData(0.85f, "0.850")]
        [InlineData(0.1234f, "0.123")]
        [InlineData(0.9989f, "0.998")]
        [InlineData(0.999f, "1")]
        [InlineData(1f, "1")]
        public void QualityIsCutToThreeDigits(float ratio, string expected)
        {
            var container = new Params();
            WPFInterop.EncodeCompressionQuality(container, ratio);
            Assert.Equal("Encode.Quality", container.Key);
            Assert.Equal(expected, container.Value);
        }
    }
}
