/*
 * A base visitor for typed metadata values, with one empty virtual callback per kind: each width
 * and signedness of integer, unsigned and signed rationals, single and double floats, DateTime,
 * string, and arrays of the numeric kinds. Each callback gets the tag name and the value already
 * in its typed form. A subclass overrides only the kinds it wants, and the rest do nothing.
 * Construction initializes the shared runtime support before calling InitializeInstance with the
 * new object.
 */
using System;
using System.Windows.Threading;
using LORRONIX.ImageProcessor2.Interop;
namespace PhotoBoost.Processing
{
  internal partial class MetadataVisitor
  {

    /// <summary>
    /// The empty body is the default for every kind, so a value reaching an overload that is not
    /// overridden is silently ignored.
    /// </summary>
    public virtual  void VisitByte(
      string tag,
      byte value
      )
    {
    }

    public virtual  void VisitSByte(
      string tag,
      sbyte value
      )
    {
    }

    public virtual  void VisitUInt16(
      string tag,
      ushort value
      )
    {
    }

    public virtual  void VisitInt16(
      string tag,
      short value
      )
    {
    }

    public virtual  void VisitUInt32(
      string tag,
      uint value
      )
    {
    }

    public virtual  void VisitInt32(
      string tag,
      int value
      )
    {
    }

    public virtual  void VisitURational(
      string tag,
      URational value
      )
    {
    }

    public virtual  void VisitSRational(
      string tag,
      SRational value
      )
    {
    }

    public virtual  void VisitSingle(
      string tag,
      float value
      )
    {
    }

    public virtual  void VisitDouble(
      string tag,
      double value
      )
    {
    }

    public virtual  void VisitDateTime(
      string tag,
      DateTime value
      )
    {
    }

    public virtual  void VisitString(
      string tag,
      string value
      )
    {
    }

    /// <summary>
    /// The array kinds get separate callbacks from their scalar counterparts, so a subclass that
    /// handles only VisitByte never sees byte arrays.
    /// </summary>
    public virtual  void VisitByteArray(
      string tag,
      byte[] value
      )
    {
    }

    public virtual  void VisitSByteArray(
      string tag,
      sbyte[] value
      )
    {
    }

    public virtual  void VisitUInt16Array(
      string tag,
      ushort[] value
      )
    {
    }

    public virtual  void VisitInt16Array(
      string tag,
      short[] value
      )
    {
    }

    public virtual  void VisitUInt32Array(
      string tag,
      uint[] value
      )
    {
    }

    public virtual  void VisitInt32Array(
      string tag,
      int[] value
      )
    {
    }

    public virtual  void VisitURationalArray(
      string tag,
      URational[] value
      )
    {
    }

    public virtual  void VisitSRationalArray(
      string tag,
      SRational[] value
      )
    {
    }

    public virtual  void VisitSingleArray(
      string tag,
      float[] value
      )
    {
    }

    public virtual  void VisitDoubleArray(
      string tag,
      double[] value
      )
    {
    }

    public MetadataVisitor()
    {
      // The order matters: the runtime support is initialized before the new instance is passed to
      // InitializeInstance.
      EnsureRuntimeInitialized();
      InitializeInstance(this);
    }

    internal static  void EnsureRuntimeInitialized()
    {
      RuntimeSupport.Instance.Initialize();
    }
  }
}
