/*
 * Forwards metadata tag values to an IMetadataVisitor, reshaping each .NET value into the
 * arguments the interop interface takes. Scalars pass through unchanged. Rationals are split into
 * numerator and denominator. DateTime is broken into six calendar and clock parts. Arrays go with
 * their length as a uint. Every method casts the stored object back to the interface on each call,
 * so once Release has nulled the field, any further Visit call throws NullReferenceException.
 */
using LORRONIX.ImageProcessor2.Interop;
using System;
using System.Runtime.CompilerServices;

namespace PhotoBoost.Imaging
{
	internal partial class MetadataVisitorAdapter
	{
		/// <summary>
		/// Set by the constructor and cleared by Release, it is typed as object and cast to
		/// IMetadataVisitor wherever it is used.
		/// </summary>
		private object metadataVisitor;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MetadataVisitorAdapter(IMetadataVisitor visitor)
		{
			InitializeRuntime();
			InitializeInstance(this);
			metadataVisitor = visitor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitUInt8(string tagName, byte value)
		{
			// The copies into local variables change nothing, and the value reaches the visitor
			// exactly as received; the same pattern repeats in the scalar methods below.
			LORRONIX.ImageProcessor2.Interop.IMetadataVisitor visitor = (LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor;
			string name = tagName;
			byte number = value;
			visitor.VisitUInt8(name, number);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitSInt8(string tagName, sbyte value)
		{
			LORRONIX.ImageProcessor2.Interop.IMetadataVisitor visitor = (LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor;
			string name = tagName;
			sbyte number = value;
			visitor.VisitSInt8(name, number);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitUInt16(string tagName, ushort value)
		{
			LORRONIX.ImageProcessor2.Interop.IMetadataVisitor visitor = (LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor;
			string name = tagName;
			ushort number = value;
			visitor.VisitUInt16(name, number);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitSInt16(string tagName, short value)
		{
			LORRONIX.ImageProcessor2.Interop.IMetadataVisitor visitor = (LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor;
			string name = tagName;
			short number = value;
			visitor.VisitSInt16(name, number);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitUInt32(string tagName, uint value)
		{
			LORRONIX.ImageProcessor2.Interop.IMetadataVisitor visitor = (LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor;
			string name = tagName;
			uint number = value;
			visitor.VisitUInt32(name, number);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitSInt32(string tagName, int value)
		{
			LORRONIX.ImageProcessor2.Interop.IMetadataVisitor visitor = (LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor;
			string name = tagName;
			int number = value;
			visitor.VisitSInt32(name, number);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitURational(string tagName, URational value)
		{
			LORRONIX.ImageProcessor2.Interop.IMetadataVisitor visitor = (LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor;
			string name = tagName;
			// A URational is split into its two parts, so 1/250 reaches VisitURatio as numerator 1
			// and denominator 250. No reduction is done and no check is made for a zero
			// denominator.
			uint numerator = value.Numerator;
			uint denominator = value.Denominator;
			visitor.VisitURatio(name, numerator, denominator);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitSRational(string tagName, SRational value)
		{
			LORRONIX.ImageProcessor2.Interop.IMetadataVisitor visitor = (LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor;
			string name = tagName;
			// Each sign stays on its own part, so -1/3 is passed as numerator -1 and denominator
			// 3.
			int numerator = value.Numerator;
			int denominator = value.Denominator;
			visitor.VisitSRatio(name, numerator, denominator);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitFloat32(string tagName, float value)
		{
			LORRONIX.ImageProcessor2.Interop.IMetadataVisitor visitor = (LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor;
			string name = tagName;
			float number = value;
			visitor.VisitFloat32(name, number);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitFloat64(string tagName, double value)
		{
			LORRONIX.ImageProcessor2.Interop.IMetadataVisitor visitor = (LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor;
			string name = tagName;
			double number = value;
			visitor.VisitFloat64(name, number);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitDateTime(string tagName, DateTime value)
		{
			LORRONIX.ImageProcessor2.Interop.IMetadataVisitor visitor = (LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor;
			string name = tagName;
			// Year stays an int, while month, day and the time fields are cast to uint, which is
			// lossless since DateTime keeps them non-negative. Milliseconds and Kind are dropped:
			// 14:05:09.750 becomes hour 14, minute 5 and second 9.
			int year = value.Year;
			uint month = (uint)value.Month;
			uint day = (uint)value.Day;
			uint hour = (uint)value.Hour;
			uint minute = (uint)value.Minute;
			uint second = (uint)value.Second;
			visitor.VisitDateTime(name, year, month, day, hour, minute, second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitString(string name, string value)
		{
			((LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor).VisitString(name, value);
		}

		/// <summary>
		/// The length is passed as a uint ahead of the array, so a null array throws
		/// NullReferenceException before the visitor is reached. An empty array passes 0 with the
		/// empty array.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitUInt8Array(string name, byte[] values)
		{
			((LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor).VisitUInt8Array(name, (uint)values.Length, values);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitSInt8Array(string name, sbyte[] values)
		{
			((LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor).VisitSInt8Array(name, (uint)values.Length, values);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitUInt16Array(string name, ushort[] values)
		{
			((LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor).VisitUInt16Array(name, (uint)values.Length, values);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitSInt16Array(string name, short[] values)
		{
			((LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor).VisitSInt16Array(name, (uint)values.Length, values);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitUInt32Array(string name, uint[] values)
		{
			((LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor).VisitUInt32Array(name, (uint)values.Length, values);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitSInt32Array(string name, int[] values)
		{
			((LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor).VisitSInt32Array(name, (uint)values.Length, values);
		}

		/// <summary>
		/// Rational arrays are passed whole rather than split into parts as the single-value
		/// methods do.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitURationalArray(string name, URational[] values)
		{
			((LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor).VisitURatioArray(name, (uint)values.Length, values);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitSRationalArray(string name, SRational[] values)
		{
			((LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor).VisitSRatioArray(name, (uint)values.Length, values);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitFloat32Array(string name, float[] values)
		{
			((LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor).VisitFloat32Array(name, (uint)values.Length, values);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VisitFloat64Array(string name, double[] values)
		{
			((LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor).VisitFloat64Array(name, (uint)values.Length, values);
		}

		/// <summary>
		/// Returns the same object the Visit methods use, and null after Release, because casting
		/// null to an interface yields null.
		/// </summary>
		public IMetadataVisitor Visitor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (LORRONIX.ImageProcessor2.Interop.IMetadataVisitor)metadataVisitor;
			}
		}

		/// <summary>
		/// Marshal.ReleaseComObject lowers the runtime callable wrapper's reference count. Nulling
		/// the field then stops this adapter from reaching the released object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Release()
		{
			ReleaseComObject(metadataVisitor);
			metadataVisitor = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			GIKFNJHBAJEAMHFHOLFIENCBONEGMKKDOHGO.DCJGEECJNPHHHAMBFLFCJNJPDHPNEJNNKOCA.FHAFJJHMPJEIBBCOJDDCDLBOJEFFNFHBOGMH();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ReleaseComObject(object comObject)
		{
			// Returns the wrapper's remaining reference count. It throws ArgumentException if the
			// visitor is an ordinary managed object rather than a COM object.
			return System.Runtime.InteropServices.Marshal.ReleaseComObject(comObject);
		}
	}
}
