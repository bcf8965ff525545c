/*
 * Provides a folder browser filter whose ShouldShow returns 0 for every item, whatever its
 * arguments, and whose GetEnumFlags always reports one fixed flag value.
 */
using System;
using System.Runtime.CompilerServices;
using Ralbevel.Util;

namespace PhotoBoost.Dialogs
{
	internal partial class FolderOnlyFilter : IFolderFilter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int ShouldShow(object shellFolder, nint folderId, nint itemId)
		{
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetEnumFlags(object shellFolder, nint folderId, nint windowHandle, out uint flags)
		{
			// The same flag value is returned on every call, whatever folder or window handle is
			// passed.
			flags = 32u;
			return 0;
		}

		public FolderOnlyFilter()
		{
			EnsureInitialized();
			EnsureInitialized(this);
		}

		internal static bool AlwaysTrue()
		{
			return true;
		}

		internal static bool AlwaysFalse()
		{
			return false;
		}

		internal static void EnsureInitialized()
		{
			RuntimeGuard.Loader.Initialize();
		}
	}
}
