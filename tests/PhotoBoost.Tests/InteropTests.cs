using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using IP2ViewModel;
using LORRONIX.ImageProcessor2;
using LORRONIX.ImageProcessor2.Interop;
using Xunit;
using Engine = ImageEngine.HDX4ImageProcessor;

namespace PhotoBoost.Tests
{
    public class InteropTests
    {
        [Theory]
        [InlineData(@"C:\photos\holiday.jpg", ImageFileFormat.Jpeg)]
        [InlineData("scan.TIF", ImageFileFormat.Tiff)]
        [InlineData("notes.txt", ImageFileFormat.Unknown)]
        [InlineData("no_extension", ImageFileFormat.Unknown)]
        public void FormatFollowsTheExtension(string path, ImageFileFormat expected)
        {
            Assert.Equal(expected, WPFInterop.GetFormatFromPath(path));
        }

        [Theory]
        [InlineData(0.9989f, "0.998")]
        [InlineData(0.999f, "1")]
        public void QualityIsCutToThreeDigits(float ratio, string expected)
        {
            IParamsContainer container = new ImageEngine.HDX4ImageProcessor().CreateEmptyParamsContainer();
            WPFInterop.EncodeCompressionQuality(container, ratio);
            Assert.Equal(expected, container.GetValue("Encode.Quality"));
        }
    
        /// <summary>
        /// A JPEG whose JFIF header gives 300 x 150 dots per inch (set in the header, because
        /// libgdiplus does not write the resolution).
        /// </summary>
        static string WriteJpeg()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            var stream = new MemoryStream();
            using (var bitmap = new Bitmap(40, 20))
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
            byte[] bytes = stream.ToArray();
            int jfif = System.Text.Encoding.ASCII.GetString(bytes).IndexOf("JFIF\0");
            bytes[jfif + 7] = 1; // dots per inch
            bytes[jfif + 8] = 300 >> 8; bytes[jfif + 9] = 300 & 0xFF;
            bytes[jfif + 10] = 0; bytes[jfif + 11] = 150;
            File.WriteAllBytes(path, bytes);
            return path;
        }

        [Fact]
        public void ResolutionIsReadFromTheExtractedMetadata()
        {
            string path = WriteJpeg();
            try
            {
                IHDX4ImageProcessor2 engine = new Engine();
                IImageMetadata metadata = engine.CreateEmptyImageMetadata();
                engine.CreateImageSerializer().ExtractThumbnailFromFile(path, engine, engine.CreateStorageManager(),
                    metadata, new SyncHandler(), 16, false, null);

                WPFInterop.Resolution resolution = new ResolutionReader(metadata).Resolution;
                Assert.Equal(300, resolution.DpiX, 1);
                Assert.Equal(150, resolution.DpiY, 1);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void EngineIsToldTheHandlersCallbackInterval()
        {
            var handler = new SyncHandler();
            handler.GetTraits(out _, out uint interval);
            Assert.Equal(handler.CallbackInterval, interval);
        }

        [Fact]
        public void StorageSizeIsReadAndTruncated()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[1234]);
            try
            {
                IStorageManager storage_manager = new Engine().CreateStorageManager();
                IConstStorage source = storage_manager.OpenFileForReading(path, uint.MaxValue, uint.MaxValue, null);
                Assert.Equal(1234UL, WPFInterop.GetStorageSize(source));
                source.Close();

                IMutableStorage target = storage_manager.OpenFileForWriting(path, uint.MaxValue, uint.MaxValue, null);
                Assert.Equal(1234UL, WPFInterop.GetStorageSize(target));
                WPFInterop.TruncateStorage(target);
                Assert.Equal(0UL, WPFInterop.GetStorageSize(target));
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void BlankDateIsLeftOutOfTheMetadata()
        {
            var visitor = new IP2MetaDataVisitor();
            visitor.VisitDateTime("System.Photo.DateTaken", 0, 0, 0, 0, 0, 0);
            visitor.VisitDate("System.Photo.Date", 2020, 0, 0);
            visitor.VisitString("System.Photo.CameraModel", "X100");
            Assert.Equal(new[] { "System.Photo.CameraModel" }, visitor.metaData.Keys);
        }

        [Fact]
        public void GreyFrameBecomesABitmap()
        {
            IHDX4ImageProcessor2 engine = new Engine();
            byte[] grey = { 200, 50, 0, 0 };
            var handle = GCHandle.Alloc(grey, GCHandleType.Pinned);
            try
            {
                IImageFrame frame = engine.CreateImageFrameFromBuffer((UIntPtr)4, handle.AddrOfPinnedObject(), 4, 2, 1, PixelFormat.BW8);
                using (Bitmap bitmap = HDX4Utils.CreateDBitmap(frame))
                    Assert.Equal(Color.FromArgb(200, 200, 200), bitmap.GetPixel(0, 0));
            }
            finally { handle.Free(); }
        }
    }
}
