/*
 * Flattens image metadata into a dictionary keyed by entry name. The metadata object calls one
 * Visit method per entry. Integer, float and string values are stored boxed in their own type.
 * Dates and times become DateTime, and ratio and array entries are dropped. Dictionary.Add throws
 * when the same key is visited twice.
 */
using LORRONIX.ImageProcessor2.Interop;
using System;
using System.Collections.Generic;

namespace IP2ViewModel
{
    class IP2MetaDataVisitor : IMetadataVisitor
    {
        /// <summary>
        /// Values keep their visited type, so a reader must unbox to that exact type, for example
        /// byte for a VisitUInt8 entry.
        /// </summary>
        public Dictionary<string, object> metaData = new Dictionary<string, object>();

        public void VisitUInt8(string Key, byte Number)
        {
            metaData.Add(Key, Number);
        }

        public void VisitSInt8(string Key, sbyte Number)
        {
            metaData.Add(Key, Number);
        }

        public void VisitUInt16(string Key, ushort Number)
        {
            metaData.Add(Key, Number);
        }

        public void VisitSInt16(string Key, short Number)
        {
            metaData.Add(Key, Number);
        }

        public void VisitUInt32(string Key, uint Number)
        {
            metaData.Add(Key, Number);
        }

        public void VisitSInt32(string Key, int Number)
        {
            metaData.Add(Key, Number);
        }

        /// <summary>
        /// Ratio entries are dropped and never appear in metaData.
        /// </summary>
        public void VisitURatio(string Key, uint Numerator, uint Denominator)
        {
        }

        public void VisitSRatio(string Key, int Numerator, int Denominator)
        {
        }

        public void VisitFloat32(string Key, float Number)
        {
            metaData.Add(Key, Number);
        }

        public void VisitFloat64(string Key, double Number)
        {
            metaData.Add(Key, Number);
        }

        public void VisitDate(string Key, int Year, uint Month, uint Day)
        {
            // A blank date (a zero year, month or day) is left out: the DateTime constructor throws
            // for it. The uint-to-int casts do not clamp values.
            if (Year == 0 || Month == 0 || Day == 0) return;
            metaData.Add(Key, new DateTime(Year, (int)Month, (int)Day));
        }

        public void VisitTime(string Key, uint Hour, uint Minute, uint Second)
        {
            // A time of day is stored on day one of year one, since DateTime has no time-only
            // form.
            metaData.Add(Key, new DateTime(1, 1, 1, (int)Hour, (int)Minute, (int)Second));
        }

        public void VisitDateTime(string Key, int Year, uint Month, uint Day, uint Hour, uint Minute, uint Second)
        {
            // Applies the same blank-date rule as VisitDate. The time parts are not checked.
            if (Year == 0 || Month == 0 || Day == 0) return;
            metaData.Add(Key, new DateTime(Year, (int)Month, (int)Day, (int)Hour, (int)Minute, (int)Second));
        }

        public void VisitString(string Key, string Text)
        {
            metaData.Add(Key, Text);
        }

        /// <summary>
        /// All array entries are ignored, whatever their element type.
        /// </summary>
        public void VisitUInt8Array(string Key, uint Count, byte[] Data) { }

        public void VisitSInt8Array(string Key, uint Count, sbyte[] Data) { }

        public void VisitUInt16Array(string Key, uint Count, ushort[] Data) { }

        public void VisitSInt16Array(string Key, uint Count, short[] Data) { }

        public void VisitUInt32Array(string Key, uint Count, uint[] Data) { }

        public void VisitSInt32Array(string Key, uint Count, int[] Data) { }

        public void VisitURatioArray(string Key, uint Count, URational[] Data) { }

        public void VisitSRatioArray(string Key, uint Count, SRational[] Data) { }

        public void VisitFloat32Array(string Key, uint Count, float[] Data) { }

        public void VisitFloat64Array(string Key, uint Count, double[] Data) { }
    }
}
