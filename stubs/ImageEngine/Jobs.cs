// STAND-IN for the native image engine (HDX4ImageProcessor): transform jobs. A job is a list of
// transforms, read from the program's transform list (CreateFrameJobFromXml) or put together with
// IJobComposer. crop, resize, rotate, invert and convert change the pixels for real; the engine's
// own enhancement transforms (natural-enhance, reduce-noise, remove-red-eyes, tilt-shift, the
// looks, Sepia, grain-*) are accepted and leave the pixels as they are, and the bare border
// resource text is ignored. Names and attributes are read case-insensitively. Members that nothing
// in the program calls throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;
using LORRONIX.ImageProcessor2.Interop;

namespace ImageEngine
{
    /// <summary>One transform with its attributes.</summary>
    internal class Transform
    {
        internal readonly string Name;
        internal readonly Dictionary<string, string> Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal readonly List<string> Children = new List<string>();

        internal Transform(string name) { Name = name.ToLowerInvariant(); }

        string Text(string key) { string v; return Attributes.TryGetValue(key, out v) ? v : null; }

        double Number(string key, double missing = 0)
        {
            string v = Text(key);
            return string.IsNullOrEmpty(v) ? missing : double.Parse(v.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        /// <summary>Size and format of the result for a source of the given size and format.</summary>
        internal void Measure(ref uint width, ref uint height, ref PixelFormat format)
        {
            switch (Name)
            {
                case "crop":
                    Rect(width, height, out _, out _, out width, out height);
                    break;
                case "resize":
                    ResizeTo(width, height, out width, out height);
                    break;
                case "rotate":
                    if (Angle() % 180 != 0) { uint t = width; width = height; height = t; }
                    break;
                case "convert":
                    string to = Text("to");
                    if (to != null) format = (PixelFormat)Enum.Parse(typeof(PixelFormat), to, true);
                    break;
            }
        }

        internal Frame Apply(Frame source)
        {
            switch (Name)
            {
                case "crop": return Crop(source);
                case "resize":
                    uint w, h;
                    ResizeTo(source.Width, source.Height, out w, out h);
                    return Resample(source, w, h, string.Equals(Text("method"), "nearest", StringComparison.OrdinalIgnoreCase));
                case "rotate": return Rotate(source, Angle());
                case "invert": return Invert(source);
                case "convert":
                    uint width = source.Width, height = source.Height;
                    PixelFormat format = source.Format;
                    Measure(ref width, ref height, ref format);
                    string bg = Text("alpha-background");
                    return source.ConvertedTo(format, string.IsNullOrEmpty(bg) ? null : new[] {
                        byte.Parse(bg.Substring(0, 2), NumberStyles.HexNumber),
                        byte.Parse(bg.Substring(2, 2), NumberStyles.HexNumber),
                        byte.Parse(bg.Substring(4, 2), NumberStyles.HexNumber) });
            }
            return source; // the engine's own enhancements and looks: pixels stay as they are
        }

        /// <summary>Keeps resolution and size entries in step with the new geometry.</summary>
        internal void Update(Metadata metadata, uint oldWidth, uint oldHeight, uint newWidth, uint newHeight)
        {
            if (metadata == null) return;
            if (Name == "rotate" && Angle() % 180 != 0)
            {
                object h = metadata[Metadata.HorizontalResolution];
                metadata[Metadata.HorizontalResolution] = metadata[Metadata.VerticalResolution];
                metadata[Metadata.VerticalResolution] = h;
            }
            if (Name == "resize")
            {
                if (metadata.Resolution(Metadata.HorizontalResolution) > 0)
                    metadata[Metadata.HorizontalResolution] = metadata.Resolution(Metadata.HorizontalResolution) * newWidth / oldWidth;
                if (metadata.Resolution(Metadata.VerticalResolution) > 0)
                    metadata[Metadata.VerticalResolution] = metadata.Resolution(Metadata.VerticalResolution) * newHeight / oldHeight;
            }
            if (metadata.ContainsValue(Metadata.HorizontalSize)) metadata[Metadata.HorizontalSize] = newWidth;
            if (metadata.ContainsValue(Metadata.VerticalSize)) metadata[Metadata.VerticalSize] = newHeight;
        }

        int Angle()
        {
            int angle = (int)Number("angle") % 360;
            if (angle < 0) angle += 360;
            if (angle % 90 != 0) throw new ArgumentException("rotate takes multiples of 90 degrees only.");
            return angle;
        }

        // the impact-rect, cut to the image
        void Rect(uint width, uint height, out uint x, out uint y, out uint w, out uint h)
        {
            if (Attributes.Count == 0 && Children.Count == 0) { x = y = 0; w = width; h = height; return; }
            long x0 = (long)Number("x"), y0 = (long)Number("y");
            long x1 = Math.Min(width, x0 + (long)Number("width")), y1 = Math.Min(height, y0 + (long)Number("height"));
            x0 = Math.Max(0, x0); y0 = Math.Max(0, y0);
            if (x1 <= x0 || y1 <= y0) throw new ArgumentException("The crop rectangle lies outside the image.");
            x = (uint)x0; y = (uint)y0; w = (uint)(x1 - x0); h = (uint)(y1 - y0);
        }

        void ResizeTo(uint width, uint height, out uint newWidth, out uint newHeight)
        {
            double w = Number("width"), h = Number("height");
            if (w <= 0 && h <= 0)
            {
                w = width * Number("scaleX", 1);
                h = height * Number("scaleY", 1);
            }
            else if (w <= 0) w = width * h / height;
            else if (h <= 0) h = height * w / width;
            newWidth = (uint)Math.Max(1, Math.Round(w));
            newHeight = (uint)Math.Max(1, Math.Round(h));
        }

        Frame Crop(Frame source)
        {
            uint x, y, w, h;
            Rect(source.Width, source.Height, out x, out y, out w, out h);
            if (source.Format == PixelFormat.BW1)
                return Crop(source.ConvertedTo(PixelFormat.BW8)).ConvertedTo(PixelFormat.BW1);
            var result = new Frame(w, h, source.Format);
            int bytes = (int)Pixels.BitsPerPixel(source.Format) / 8;
            for (uint row = 0; row < h; ++row)
                Buffer.BlockCopy(source.Data, (int)((y + row) * source.Stride + x * bytes), result.Data, (int)(row * result.Stride), result.RowBytes);
            return result;
        }

        /// <summary>Positive angles turn counter-clockwise (rotate-left adds 90 in the program).</summary>
        static Frame Rotate(Frame source, int angle)
        {
            if (angle == 0) return source;
            if (source.Format == PixelFormat.BW1)
                return Rotate(source.ConvertedTo(PixelFormat.BW8), angle).ConvertedTo(PixelFormat.BW1);
            uint w = source.Width, h = source.Height;
            var result = angle == 180 ? new Frame(w, h, source.Format) : new Frame(h, w, source.Format);
            int bytes = (int)Pixels.BitsPerPixel(source.Format) / 8;
            for (uint dy = 0; dy < result.Height; ++dy)
                for (uint dx = 0; dx < result.Width; ++dx)
                {
                    uint sx, sy;
                    if (angle == 90) { sx = w - 1 - dy; sy = dx; }
                    else if (angle == 180) { sx = w - 1 - dx; sy = h - 1 - dy; }
                    else { sx = dy; sy = h - 1 - dx; }
                    Buffer.BlockCopy(source.Data, (int)(sy * source.Stride + sx * bytes), result.Data, (int)(dy * result.Stride + dx * bytes), bytes);
                }
            return result;
        }

        Frame Invert(Frame source)
        {
            bool all = Children.Count == 0;
            bool r = all || Children.Contains("red"), g = all || Children.Contains("green"), b = all || Children.Contains("blue");
            var result = new Frame(source.Width, source.Height, source.Format);
            ushort[] px = new ushort[4];
            for (uint y = 0; y < source.Height; ++y)
                for (uint x = 0; x < source.Width; ++x)
                {
                    Pixels.Read(source, x, y, px);
                    if (r) px[0] = (ushort)(65535 - px[0]);
                    if (g) px[1] = (ushort)(65535 - px[1]);
                    if (b) px[2] = (ushort)(65535 - px[2]);
                    Pixels.Write(result, x, y, px);
                }
            return result;
        }

        /// <summary>
        /// Nearest neighbour, or else an area average when shrinking and a linear blend when
        /// growing, on each axis.
        /// </summary>
        internal static Frame Resample(Frame source, uint width, uint height, bool nearest)
        {
            var result = new Frame(width, height, source.Format);
            var wx = Weights(source.Width, width, nearest);
            var wy = Weights(source.Height, height, nearest);
            ushort[] px = new ushort[4];
            double[] sum = new double[4];
            for (uint y = 0; y < height; ++y)
                for (uint x = 0; x < width; ++x)
                {
                    Array.Clear(sum, 0, 4);
                    foreach (var cy in wy[y])
                        foreach (var cx in wx[x])
                        {
                            Pixels.Read(source, cx.Key, cy.Key, px);
                            for (int c = 0; c < 4; ++c) sum[c] += px[c] * cx.Value * cy.Value;
                        }
                    for (int c = 0; c < 4; ++c) px[c] = (ushort)Math.Max(0, Math.Min(65535, Math.Round(sum[c])));
                    Pixels.Write(result, x, y, px);
                }
            return result;
        }

        static List<KeyValuePair<uint, double>>[] Weights(uint from, uint to, bool nearest)
        {
            var weights = new List<KeyValuePair<uint, double>>[to];
            double scale = (double)from / to;
            for (uint i = 0; i < to; ++i)
            {
                var list = weights[i] = new List<KeyValuePair<uint, double>>();
                if (nearest)
                    list.Add(new KeyValuePair<uint, double>((uint)Math.Min(from - 1, Math.Floor((i + 0.5) * scale)), 1));
                else if (scale > 1)
                {
                    double s0 = i * scale, s1 = (i + 1) * scale;
                    for (uint s = (uint)Math.Floor(s0); s < Math.Min(from, Math.Ceiling(s1)); ++s)
                        list.Add(new KeyValuePair<uint, double>(s, (Math.Min(s1, s + 1) - Math.Max(s0, s)) / scale));
                }
                else
                {
                    double c = Math.Max(0, Math.Min(from - 1, (i + 0.5) * scale - 0.5));
                    uint s = (uint)Math.Floor(c);
                    double f = c - s;
                    list.Add(new KeyValuePair<uint, double>(s, 1 - f));
                    if (f > 0) list.Add(new KeyValuePair<uint, double>(s + 1, f));
                }
            }
            return weights;
        }
    }

    public class FrameJob : IFrameJob
    {
        readonly List<Transform> transforms;

        internal FrameJob(List<Transform> transforms) { this.transforms = transforms; }

        /// <summary>
        /// Reads the program's transform list: elements without a root, in order; empty or null
        /// means no change. Text between the elements (the border resource path) is ignored.
        /// </summary>
        internal static FrameJob FromXml(string xml)
        {
            var transforms = new List<Transform>();
            if (string.IsNullOrWhiteSpace(xml)) return new FrameJob(transforms);
            XElement root;
            try { root = XElement.Parse("<transforms>" + xml + "</transforms>"); }
            catch (XmlException e) { throw new COMException("The transform list is not well-formed: " + e.Message, unchecked((int)0x80070057)); }
            foreach (var element in root.Elements())
            {
                var transform = new Transform(element.Name.LocalName);
                foreach (var attribute in element.Attributes()) transform.Attributes[attribute.Name.LocalName] = attribute.Value;
                foreach (var child in element.Elements())
                {
                    transform.Children.Add(child.Name.LocalName.ToLowerInvariant());
                    // crop keeps its rectangle in a child element
                    if (child.Name.LocalName.Equals("impact-rect", StringComparison.OrdinalIgnoreCase))
                        foreach (var attribute in child.Attributes()) transform.Attributes[attribute.Name.LocalName] = attribute.Value;
                }
                transforms.Add(transform);
            }
            return new FrameJob(transforms);
        }

        /// <summary>
        /// Runs the transforms, reporting progress after each; a refused callback stops the job
        /// and returns null (the caller then sees its own cancel flag).
        /// </summary>
        Frame Run(Frame frame, Metadata metadata, ICallbackHandler handler)
        {
            if (handler != null)
            {
                handler.GetTraits(out _, out _);
                if (!handler.HandleProgress(0)) return null;
            }
            for (int i = 0; i < transforms.Count; ++i)
            {
                uint w = frame.Width, h = frame.Height;
                frame = transforms[i].Apply(frame);
                transforms[i].Update(metadata, w, h, frame.Width, frame.Height);
                if (handler != null && !handler.HandleProgress(100f * (i + 1) / transforms.Count)) return null;
            }
            return frame;
        }

        public void ExecuteInplace(IImageFrame FrameInputOutput, IImageMetadata MetadataInputOutput, ICallbackHandler Handler)
        {
            Frame frame = Frame.Of(FrameInputOutput);
            Frame result = Run(frame, Metadata.Of(MetadataInputOutput), Handler);
            if (result != null && result != frame) frame.Assign(result);
        }

        public void TestExecute(IImageFrame FrameInput, IImageMetadata MetadataInput, out uint ResultWidth, out uint ResultHeight, out PixelFormat ResultFormat)
        {
            Frame frame = Frame.Of(FrameInput);
            ResultWidth = frame.Width; ResultHeight = frame.Height; ResultFormat = frame.Format;
            foreach (var transform in transforms) transform.Measure(ref ResultWidth, ref ResultHeight, ref ResultFormat);
        }

        /// <summary>
        /// The result frame must have the result size; a result format other than the job's gets
        /// a conversion. The result metadata gets a copy of the input entries.
        /// </summary>
        public void ExecuteClone(IImageFrame FrameInput, IImageMetadata MetadataInput, IImageFrame FrameResult, IImageMetadata MetadataResult, ICallbackHandler Handler)
        {
            Frame target = Frame.Of(FrameResult);
            Metadata metadata = Metadata.Of(MetadataResult);
            if (metadata != null) metadata.CopyFrom(Metadata.Of(MetadataInput));
            Frame result = Run(Frame.Of(FrameInput), metadata, Handler);
            if (result == null) return;
            if (result.Width != target.Width || result.Height != target.Height)
                throw new ArgumentException("The result frame does not have the size of the job's result.");
            target.Assign(result.Format == target.Format ? ((object)result == FrameInput ? result.Copy() : result) : result.ConvertedTo(target.Format));
        }

        public IFrameJob Clone() { throw new NotSupportedException(); }
        public void GetInfo(out bool CanMutateFrame, out bool CanMutateMetadata, out uint TransformCount) { throw new NotSupportedException(); }
    }

    public class JobComposer : IJobComposer
    {
        readonly List<Transform> transforms = new List<Transform>();

        /// <summary>The program composes "convert" and "resize" only.</summary>
        public IAttributeComposer AddTransform(string Name, IParamsContainer AdditionalParams = null)
        {
            if (!Name.Equals("convert", StringComparison.OrdinalIgnoreCase) && !Name.Equals("resize", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("The engine stand-in composes convert and resize only, not " + Name + ".");
            var composer = new AttributeComposer(new Transform(Name));
            transforms.Add(composer.Transform);
            return composer;
        }

        public IFrameJob Commit() { return new FrameJob(new List<Transform>(transforms)); }
    }

    public class AttributeComposer : IAttributeComposer
    {
        internal readonly Transform Transform;

        internal AttributeComposer(Transform transform) { Transform = transform; }

        public void SetAttribute(string Name, string Value) { Transform.Attributes[Name] = Value; }
        public void Commit() { }
    }
}
