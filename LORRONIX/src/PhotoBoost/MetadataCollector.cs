/*
 * Gathers image metadata into a string-keyed dictionary by acting as a visitor: whatever walks the
 * metadata calls one Visit method per entry, and each method either stores the value under its key
 * or ignores the entry. Integer, floating-point, string, date and time entries are stored, while
 * ratio and array entries leave Metadata unchanged. Dates with a zero year, month or day are
 * dropped rather than stored.
 */
using LORRONIX.ImageProcessor2.Interop;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace PhotoBoost
{
    partial class MetadataCollector : IMetadataVisitor
    {
        /// <summary>
        /// Values are boxed in their original CLR type (a byte stays byte, a uint stays uint), so
        /// readers must unbox with that exact type or get InvalidCastException.
        /// </summary>
        public Dictionary<string, Object> Metadata;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MetadataCollector()
        {
            this.Metadata = new Dictionary<string, Object>();
            // Runs after Metadata is assigned, so the instance it receives already holds an empty
            // dictionary.
            InitializeInstance(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitUInt8(string key, byte value)
        {
            // Dictionary.Add throws ArgumentException when the key is already present, and the
            // same holds for every storing Visit method here, so a key visited twice aborts the
            // walk instead of overwriting.
            this.Metadata.Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitSInt8(string key, sbyte value)
        {
            this.Metadata.Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitUInt16(string key, ushort value)
        {
            this.Metadata.Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitSInt16(string key, short value)
        {
            this.Metadata.Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitUInt32(string key, uint value)
        {
            this.Metadata.Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitSInt32(string key, int value)
        {
            this.Metadata.Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitURatio(string key, uint num, uint den)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitSRatio(string key, int num, int den)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitFloat32(string key, float value)
        {
            this.Metadata.Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitFloat64(string key, double value)
        {
            this.Metadata.Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitDate(string key, int year, uint month, uint day)
        {
            // A zero year, month or day counts as an absent date and nothing is stored; other
            // out-of-range parts, such as month 13 or day 31 in April, reach the DateTime
            // constructor and throw ArgumentOutOfRangeException.
            if (year == 0 || month == 0 || day == 0) return;
            this.Metadata.Add(key, new DateTime(year, (int)month, (int)day));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitTime(string key, uint hour, uint minute, uint second)
        {
            // Only the time of day carries information: the date part is fixed to the first day of
            // year 1, so hour 14, minute 5, second 9 is stored as 14:05:09 on that day. There is
            // no zero check because 0,0,0 is a valid midnight, while hour 24 or minute 60 throw.
            this.Metadata.Add(key, new DateTime(1, 1, 1, (int)hour, (int)minute, (int)second));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitDateTime(string key, int year, uint month, uint day, uint hour, uint minute, uint second)
        {
            // Same absent-date rule as VisitDate; the time parts are not checked, so a valid date
            // with a zero time is stored as midnight.
            if (year == 0 || month == 0 || day == 0) return;
            this.Metadata.Add(key, new DateTime(year, (int)month, (int)day, (int)hour, (int)minute, (int)second));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitString(string key, string value)
        {
            this.Metadata.Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitUInt8Array(string key, uint count, byte[] value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitSInt8Array(string key, uint count, sbyte[] value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitUInt16Array(string key, uint count, ushort[] value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitSInt16Array(string key, uint count, short[] value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitUInt32Array(string key, uint count, uint[] value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitSInt32Array(string key, uint count, int[] value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitURatioArray(string key, uint count, URational[] value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitSRatioArray(string key, uint count, SRational[] value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitFloat32Array(string key, uint count, float[] value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VisitFloat64Array(string key, uint count, double[] value)
        {
        }
    }
}
