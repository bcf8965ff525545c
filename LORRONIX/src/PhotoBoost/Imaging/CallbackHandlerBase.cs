/*
 * An abstract base for callback handlers. Subclasses decide how progress and warnings are handled.
 * The base keeps two unsigned trait values fixed at construction and returns them through
 * GetTraits and two read-only properties.
 */
using LORRONIX.ImageProcessor2.Interop;
using System.Runtime.CompilerServices;

namespace PhotoBoost.Imaging
{
	internal abstract partial class CallbackHandlerBase : ICallbackHandler
	{
		private uint primaryTrait;

		private uint secondaryTrait;

		/// <summary>
		/// The bool is handed back to whoever reports progress, and the subclass defines what each
		/// value means.
		/// </summary>
		public abstract bool HandleProgress(float progress);

		public abstract bool HandleWarning(string message, ResultCode code, IParamsContainer parameters);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GetTraits(out uint primary, out uint secondary)
		{
			// Both out values are read straight from the fields, so they always match PrimaryTrait
			// and SecondaryTrait.
			primary = primaryTrait;
			secondary = secondaryTrait;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CallbackHandlerBase(uint primary, uint secondary)
		{
			// The static setup and the per-instance setup both run before either trait field is
			// written.
			InitializeRuntime();
			InitializeInstance(this);
			secondaryTrait = secondary;
			primaryTrait = primary;
		}

		public uint PrimaryTrait
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return primaryTrait;
			}
		}

		public uint SecondaryTrait
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return secondaryTrait;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			GIKFNJHBAJEAMHFHOLFIENCBONEGMKKDOHGO.DCJGEECJNPHHHAMBFLFCJNJPDHPNEJNNKOCA.FHAFJJHMPJEIBBCOJDDCDLBOJEFFNFHBOGMH();
		}
	}
}
