// STAND-IN for the native image engine (HDX4ImageProcessor): metadata and parameter containers.
// Metadata entries are typed values under the engine's key names; each is handed to the
// IMetadataVisitor method of its type. Members that nothing in the program calls throw
// NotSupportedException.
using System;
using System.Collections.Generic;
using LORRONIX.ImageProcessor2.Interop;

namespace ImageEngine
{
    public class Metadata : IImageMetadata
    {
        internal const string HorizontalResolution = "System.Image.HorizontalResolution";
        internal const string VerticalResolution = "System.Image.VerticalResolution";
        internal const string HorizontalSize = "System.Image.HorizontalSize";
        internal const string VerticalSize = "System.Image.VerticalSize";

        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal object this[string key]
        {
            get { lock (values) { object v; return values.TryGetValue(key, out v) ? v : null; } }
            set { lock (values) { if (value == null) values.Remove(key); else values[key] = value; } }
        }

        internal static Metadata Of(IImageMetadata metadata)
        {
            if (metadata == null) return null;
            var own = metadata as Metadata;
            if (own == null) throw new ArgumentException("The metadata was not made by this engine.");
            return own;
        }

        /// <summary>Replaces every entry with those of Source (none when Source is null).</summary>
        internal void CopyFrom(Metadata source)
        {
            if (source == this) return;
            lock (values)
            {
                values.Clear();
                if (source != null)
                    lock (source.values)
                        foreach (var entry in source.values) values[entry.Key] = entry.Value;
            }
        }

        internal double Resolution(string key)
        {
            object v = this[key];
            return v is double ? (double)v : 0;
        }

        public void GetValue(string Key, IMetadataVisitor Visitor)
        {
            object v = this[Key];
            if (v == null) throw new KeyNotFoundException(Key);
            Visit(Visitor, Key, v);
        }

        public bool ContainsValue(string Key)
        {
            return this[Key] != null;
        }

        public void GetAllData(IMetadataVisitor Visitor)
        {
            KeyValuePair<string, object>[] entries;
            lock (values) entries = new List<KeyValuePair<string, object>>(values).ToArray();
            foreach (var entry in entries) Visit(Visitor, entry.Key, entry.Value);
        }

        public uint CountData()
        {
            lock (values) return (uint)values.Count;
        }

        static void Visit(IMetadataVisitor visitor, string key, object v)
        {
            if (v is byte) visitor.VisitUInt8(key, (byte)v);
            else if (v is sbyte) visitor.VisitSInt8(key, (sbyte)v);
            else if (v is ushort) visitor.VisitUInt16(key, (ushort)v);
            else if (v is short) visitor.VisitSInt16(key, (short)v);
            else if (v is uint) visitor.VisitUInt32(key, (uint)v);
            else if (v is int) visitor.VisitSInt32(key, (int)v);
            else if (v is URational) visitor.VisitURatio(key, ((URational)v).Numerator, ((URational)v).Denominator);
            else if (v is SRational) visitor.VisitSRatio(key, ((SRational)v).Numerator, ((SRational)v).Denominator);
            else if (v is float) visitor.VisitFloat32(key, (float)v);
            else if (v is double) visitor.VisitFloat64(key, (double)v);
            else if (v is DateTime)
            {
                var d = (DateTime)v;
                visitor.VisitDateTime(key, d.Year, (uint)d.Month, (uint)d.Day, (uint)d.Hour, (uint)d.Minute, (uint)d.Second);
            }
            else if (v is string) visitor.VisitString(key, (string)v);
            else if (v is byte[]) visitor.VisitUInt8Array(key, (uint)((byte[])v).Length, (byte[])v);
            else if (v is URational[]) visitor.VisitURatioArray(key, (uint)((URational[])v).Length, (URational[])v);
            else throw new NotSupportedException(v.GetType().Name);
        }

        public void RemoveValue(string Key) { throw new NotSupportedException(); }
        public IMetadataVisitor SetData() { throw new NotSupportedException(); }
        public void RemoveAll() { throw new NotSupportedException(); }
        public IImageMetadata Clone() { throw new NotSupportedException(); }
    }

    public class ParamsContainer : IParamsContainer
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void SetValue(string Key, string ValueStr) { values[Key] = ValueStr; }

        public string GetValue(string Key)
        {
            string v;
            return values.TryGetValue(Key, out v) ? v : null;
        }

        /// <summary>The stand-in hands out no references, so every key gives null.</summary>
        public object GetReference(string Key) { return null; }

        public void SetReference(string Key, object Object) { throw new NotSupportedException(); }
        public void RemoveAll() { throw new NotSupportedException(); }
        public IParamsContainer Clone() { throw new NotSupportedException(); }
    }
}
