/*
 * Moves image metadata between the processor's IMetadataVisitor callbacks and .NET types.
 * MetadataReader receives visitor calls and forwards each value to a MetadataReceiver method,
 * packing ratio pairs into URational or SRational and date-time parts into a DateTime.
 * MetadataWriter goes the other way: it turns typed values into Visit calls on a wrapped visitor,
 * adding array lengths as counts and splitting DateTime into parts. UnimplementedVisitor throws
 * for every callback, and ResolutionReader builds on it to accept only the two resolution keys as
 * 64-bit floats.
 */
using System;
using System.Runtime.InteropServices;

using LORRONIX.ImageProcessor2.Interop;

namespace LORRONIX.ImageProcessor2
{
    /// <summary>
    /// Each method does nothing, so a subclass overrides only the value types it wants. Values of
    /// any other type are dropped silently.
    /// </summary>
    internal class MetadataReceiver
    {
        public virtual void ReceiveUInt8(string Key, byte Value)
        {
        }
        public virtual void ReceiveSInt8(string Key, sbyte Value)
        {
        }
        public virtual void ReceiveUInt16(string Key, UInt16 Value)
        {
        }
        public virtual void ReceiveSInt16(string Key, Int16 Value)
        {
        }
        public virtual void ReceiveUInt32(string Key, UInt32 Value)
        {
        }
        public virtual void ReceiveSInt32(string Key, Int32 Value)
        {
        }
        public virtual void ReceiveURational(string Key, URational Value)
        {
        }
        public virtual void ReceiveSRational(string Key, SRational Value)
        {
        }
        public virtual void ReceiveFloat32(string Key, float Value)
        {
        }
        public virtual void ReceiveFloat64(string Key, double Value)
        {
        }
        public virtual void ReceiveDateTime(string Key, DateTime DateTimeValue)
        {
        }
        public virtual void ReceiveString(string Key, string Text)
        {
        }

        public virtual void ReceiveUInt8Array(string Key, byte[] Data)
        {
        }
        public virtual void ReceiveSInt8Array(string Key, sbyte[] Data)
        {
        }
        public virtual void ReceiveUInt16Array(string Key, ushort[] Data)
        {
        }
        public virtual void ReceiveSInt16Array(string Key, short[] Data)
        {
        }
        public virtual void ReceiveUInt32Array(string Key, UInt32[] Data)
        {
        }
        public virtual void ReceiveSInt32Array(string Key, Int32[] Data)
        {
        }
        public virtual void ReceiveURationalArray(string Key, URational[] Data)
        {
        }
        public virtual void ReceiveSRationalArray(string Key, SRational[] Data)
        {
        }
        public virtual void ReceiveFloat32Array(string Key, float[] Data)
        {
        }
        public virtual void ReceiveFloat64Array(string Key, double[] Data)
        {
        }
    }

    /// <summary>
    /// Each method throws NotImplementedException. A subclass overrides only the callbacks it
    /// expects, and any other value type fails loudly instead of being ignored.
    /// </summary>
    public class UnimplementedVisitor : IMetadataVisitor
    {
        public virtual void VisitUInt8(string key, byte number)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitSInt8(string key, sbyte number)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitUInt16(string key, UInt16 number)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitSInt16(string key, Int16 number)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitUInt32(string key, UInt32 number)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitSInt32(string key, Int32 number)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitURatio(string key, UInt32 numerator, UInt32 denominator)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitSRatio(string key, Int32 numerator, Int32 denominator)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitFloat32(string key, float number)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitFloat64(string key, double number)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitDate(string key, Int32 year, UInt32 month, UInt32 day)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitTime(string key, UInt32 hour, UInt32 minute, UInt32 second)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitDateTime(string key, Int32 year, UInt32 month, UInt32 day,
                                  UInt32 hour, UInt32 minute, UInt32 second)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitString(string key, string text)
        {
            throw new NotImplementedException();
        }

        public virtual void VisitUInt8Array(string key, UInt32 count, byte[] data)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitSInt8Array(string key, UInt32 count, sbyte[] data)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitUInt16Array(string key, UInt32 count, UInt16[] data)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitSInt16Array(string key, UInt32 count, Int16[] data)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitUInt32Array(string key, UInt32 count, UInt32[] data)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitSInt32Array(string key, UInt32 count, Int32[] data)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitURatioArray(string key, UInt32 count, URational[] data)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitSRatioArray(string key, UInt32 count, SRational[] data)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitFloat32Array(string key, UInt32 count, float[] data)
        {
            throw new NotImplementedException();
        }
        public virtual void VisitFloat64Array(string key, UInt32 count, Double[] data)
        {
            throw new NotImplementedException();
        }
    }

    internal class MetadataReader : IMetadataVisitor
    {
        private MetadataReceiver receiver;

        public MetadataReader(MetadataReceiver Receiver)
        {
            // A null receiver is replaced by the base no-op receiver, so the forwarding methods
            // below never need a null check and simply discard everything.
            receiver = Receiver == null ? new MetadataReceiver() : Receiver;
        }

        #region IMetadataVisitor Members

        public void VisitUInt8(string Key, byte Number)
        {
            receiver.ReceiveUInt8(Key, Number);
        }

        public void VisitSInt8(string Key, sbyte Number)
        {
            receiver.ReceiveSInt8(Key, Number);
        }

        public void VisitUInt16(string Key, UInt16 Number)
        {
            receiver.ReceiveUInt16(Key, Number);
        }

        public void VisitSInt16(string Key, Int16 Number)
        {
            receiver.ReceiveSInt16(Key, Number);
        }

        public void VisitUInt32(string Key, UInt32 Number)
        {
            receiver.ReceiveUInt32(Key, Number);
        }

        public void VisitSInt32(string Key, Int32 Number)
        {
            receiver.ReceiveSInt32(Key, Number);
        }

        /// <summary>
        /// The pair is copied unchanged, with no reduction and no zero-denominator check. For
        /// example, 300 and 1 arrive as Numerator 300, Denominator 1.
        /// </summary>
        public void VisitURatio(string Key, UInt32 Numerator, UInt32 Denominator)
        {
            URational Ratio;
            Ratio.Numerator = Numerator;
            Ratio.Denominator = Denominator;
            receiver.ReceiveURational(Key, Ratio);
        }

        public void VisitSRatio(string Key, Int32 Numerator, Int32 Denominator)
        {
            SRational Ratio;
            Ratio.Numerator = Numerator;
            Ratio.Denominator = Denominator;
            receiver.ReceiveSRational(Key, Ratio);
        }

        public void VisitFloat32(string Key, float Number)
        {
            receiver.ReceiveFloat32(Key, Number);
        }

        public void VisitFloat64(string Key, Double Number)
        {
            receiver.ReceiveFloat64(Key, Number);
        }

        /// <summary>
        /// Date-only and time-only values are not converted and throw. Only the combined date-time
        /// callback reaches the receiver.
        /// </summary>
        public void VisitDate(string Key, Int32 Year, UInt32 Month, UInt32 Day)
        {
            throw new NotImplementedException();
        }

        public void VisitTime(string Key, UInt32 Hour, UInt32 Minute, UInt32 Second)
        {
            throw new NotImplementedException();
        }

        public void VisitDateTime(string Key, Int32 Year, UInt32 Month, UInt32 Day, UInt32 Hour, UInt32 Minute, UInt32 Second)
        {
            // The DateTime constructor throws ArgumentOutOfRangeException for impossible parts
            // such as month 0 or day 31 in a 30-day month. The exception propagates out of the
            // visit call.
            DateTime datetimeValue = new DateTime(Year, (int)Month, (int)Day, (int)Hour, (int)Minute, (int)Second);
            receiver.ReceiveDateTime(Key, datetimeValue);
        }

        public void VisitString(string Key, string Text)
        {
            receiver.ReceiveString(Key, Text);
        }

        /// <summary>
        /// Count is ignored here and in the other array methods, and the array is forwarded as it
        /// arrives.
        /// </summary>
        public void VisitUInt8Array(string Key, UInt32 Count, byte[] Data)
        {
            receiver.ReceiveUInt8Array(Key, Data);
        }

        public void VisitSInt8Array(string Key, UInt32 Count, sbyte[] Data)
        {
            receiver.ReceiveSInt8Array(Key, Data);
        }

        public void VisitUInt16Array(string Key, UInt32 Count, UInt16[] Data)
        {
            receiver.ReceiveUInt16Array(Key, Data);
        }

        public void VisitSInt16Array(string Key, UInt32 Count, Int16[] Data)
        {
            receiver.ReceiveSInt16Array(Key, Data);
        }

        public void VisitUInt32Array(string Key, UInt32 Count, UInt32[] Data)
        {
            receiver.ReceiveUInt32Array(Key, Data);
        }

        public void VisitSInt32Array(string Key, UInt32 Count, Int32[] Data)
        {
            receiver.ReceiveSInt32Array(Key, Data);
        }

        public void VisitURatioArray(string Key, UInt32 Count, URational[] Data)
        {
            receiver.ReceiveURationalArray(Key, Data);
        }

        public void VisitSRatioArray(string Key, UInt32 Count, SRational[] Data)
        {
            receiver.ReceiveSRationalArray(Key, Data);
        }

        public void VisitFloat32Array(string Key, UInt32 Count, float[] Data)
        {
            receiver.ReceiveFloat32Array(Key, Data);
        }

        public void VisitFloat64Array(string Key, UInt32 Count, Double[] Data)
        {
            receiver.ReceiveFloat64Array(Key, Data);
        }

        #endregion
    }

    internal class MetadataWriter
    {
        private IMetadataVisitor m_visitor;

        public MetadataWriter(IMetadataVisitor visitor)
        {
            // The visitor may be a COM object. FreeWriter releases it, and this writer is unusable
            // afterwards.
            m_visitor = visitor;
        }

        public void SendUInt8(string key, byte value)
        {
            m_visitor.VisitUInt8(key, value);
        }

        public void SendSInt8(string key, sbyte value)
        {
            m_visitor.VisitSInt8(key, value);
        }

        public void SendUInt16(string key, UInt16 value)
        {
            m_visitor.VisitUInt16(key, value);
        }

        public void SendSInt16(string key, Int16 value)
        {
            m_visitor.VisitSInt16(key, value);
        }

        public void SendUInt32(string key, UInt32 value)
        {
            m_visitor.VisitUInt32(key, value);
        }

        public void SendSInt32(string key, Int32 value)
        {
            m_visitor.VisitSInt32(key, value);
        }

        public void SendURational(string key, URational value)
        {
            // The ratio struct is split back into the two parts VisitURatio takes.
            m_visitor.VisitURatio(key, value.Numerator, value.Denominator);
        }

        public void SendSRational(string key, SRational value)
        {
            m_visitor.VisitSRatio(key, value.Numerator, value.Denominator);
        }

        public void SendFloat32(string key, float value)
        {
            m_visitor.VisitFloat32(key, value);
        }

        public void SendFloat64(string key, double value)
        {
            m_visitor.VisitFloat64(key, value);
        }

        public void SendDateTime(string Key, DateTime DateTimeValue)
        {
            // Month through second are always non-negative for a DateTime, so the UInt32 casts
            // keep their values. Milliseconds and the DateTime kind are not sent, so a value with
            // 500 ms sends the same seconds as one without.
            m_visitor.VisitDateTime(Key, DateTimeValue.Year,
                                  (UInt32)DateTimeValue.Month, (UInt32)DateTimeValue.Day,
                                  (UInt32)DateTimeValue.Hour, (UInt32)DateTimeValue.Minute, (UInt32)DateTimeValue.Second);
        }

        public void SendString(string key, string text)
        {
            m_visitor.VisitString(key, text);
        }

        public void SendUInt8Array(string key, byte[] data)
        {
            // The array length becomes the count, as in every array method below. A null array
            // throws before the visitor is reached.
            m_visitor.VisitUInt8Array(key, (uint)data.Length, data);
        }

        public void SendSInt8Array(string key, sbyte[] data)
        {
            m_visitor.VisitSInt8Array(key, (uint)data.Length, data);
        }

        public void SendUInt16Array(string key, ushort[] data)
        {
            m_visitor.VisitUInt16Array(key, (uint)data.Length, data);
        }

        public void SendSInt16Array(string key, short[] data)
        {
            m_visitor.VisitSInt16Array(key, (uint)data.Length, data);
        }

        public void SendUInt32Array(string key, UInt32[] data)
        {
            m_visitor.VisitUInt32Array(key, (uint)data.Length, data);
        }

        public void SendSInt32Array(string key, Int32[] data)
        {
            m_visitor.VisitSInt32Array(key, (uint)data.Length, data);
        }

        public void SendURationalArray(string key, URational[] data)
        {
            m_visitor.VisitURatioArray(key, (uint)data.Length, data);
        }

        public void SendSRationalArray(string key, SRational[] data)
        {
            m_visitor.VisitSRatioArray(key, (uint)data.Length, data);
        }

        public void SendFloat32Array(string key, float[] data)
        {
            m_visitor.VisitFloat32Array(key, (uint)data.Length, data);
        }

        public void SendFloat64Array(string key, double[] data)
        {
            m_visitor.VisitFloat64Array(key, (uint)data.Length, data);
        }

        public IMetadataVisitor Visitor
        {
            get
            {
                return m_visitor;
            }
        }

        public void FreeWriter()
        {
            // The COM reference is released only for real COM objects. Nulling the field makes any
            // later Send call or Visitor read fail or return null, so this must be the last call.
            if (Marshal.IsComObject(m_visitor)) Marshal.ReleaseComObject(m_visitor);
            m_visitor = null;
        }
    }

    /// <summary>
    /// Implements a visitor object ("System.Image.HoziontalResolution" and "System.Image.VerticalResolution" handling).
    /// </summary>
    public class ResolutionReader : UnimplementedVisitor
    {
        private WPFInterop.Resolution resolution;

        /// <summary>
        /// The constructor that reads the Metadata object to collect the resolution
        /// </summary>
        /// <param name="metadata">Metadata reference</param>
        public ResolutionReader(IImageMetadata metadata)
        {
            // Both DPI values start at 0. That stays the result if the metadata has no horizontal
            // resolution or reading fails.
            resolution.DpiX = resolution.DpiY = 0;
            // Any exception is swallowed, including the NotImplementedException this visitor
            // throws when a value arrives in another type or under another key. Values set before
            // the failure remain. For example, if the horizontal read succeeds and the vertical
            // read fails, DpiY stays 0.
            try
            {
                // Only the horizontal key's presence is checked. The vertical value is requested
                // whenever the horizontal one exists.
                if (metadata.ContainsValue("System.Image.HorizontalResolution"))
                {
                    // This reader is the visitor, so each value is expected back through the
                    // VisitFloat64 override below.
                    metadata.GetValue("System.Image.HorizontalResolution", this);
                    metadata.GetValue("System.Image.VerticalResolution", this);
                }
            }
            catch (Exception)
            {
            }
        }

        public WPFInterop.Resolution Resolution
        {
            get { return resolution; }
        }

        public override void VisitFloat64(string key, double value)
        {
            if (key == "System.Image.HorizontalResolution")
            {
                resolution.DpiX = value;
            }
            else if (key == "System.Image.VerticalResolution")
            {
                resolution.DpiY = value;
            }
            else
            {
                // Any other key delivered as a 64-bit float throws, and the constructor's catch
                // swallows it.
                throw new NotImplementedException();
            }
        }
    }
}
