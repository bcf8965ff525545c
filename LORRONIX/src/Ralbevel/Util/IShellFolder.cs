using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Ralbevel.Util
{
    /// <summary>
    /// The interface IShellFolder
    /// </summary>
    [ComImport(), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214E6-0000-0000-C000-000000000046")]
    public interface IShellFolder
    {
        /// <summary>
        /// Translates the display name of a file object or folder into a pointer to an ITEMIDLIST structure
        /// </summary>
        /// <param name="hwnd">A window handle to use if the method must display a dialog box or message box to help resolve the name.</param>
        /// <param name="pbc">
        ///  A pointer to a bind context used to pass optional parameters to the folder being parsed
        ///  or to a pointer to a structure that receives information about the parse operation.
        ///  You can set to null for normal parsing operations
        /// </param>
        /// <param name="pszDisplayName">Zero-terminated string that specifies the display name to be parsed</param>
        /// <param name="pchEaten">Optional. If <see cref="pchEaten"/> is zero, no characters are parsed.</param>
        /// <param name="ppidl">A pointer to an <see cref="nint"/> value that receives a pointer to an IDL structure containing the item identifiers for each of the items specified in the <see cref="pszDisplayName"/> parameter.</param>
        /// <param name="pdwAttributes">A pointer to an SFGAO value that receives the attributes of the item specified by the <see cref="pszDisplayName"/> parameter.</param>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ParseDisplayName(nint hwnd, nint pbc,
            [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName, ref uint pchEaten,
            out nint ppidl, ref uint pdwAttributes);
        /// <summary>
        /// Allows a client to determine the contents of a folder by creating an item identifier enumeration object and returning its IEnumIDList interface. The methods supported by that interface can then be used to enumerate the folder's contents.
        /// </summary>
        /// <param name="hwnd">If user input is required to perform the enumeration, this window handle should be used by the enumeration object as the parent window to take user input.</param>
        /// <param name="grfFlags">Flags indicating which items to include in the enumeration.</param>
        /// <param name="ppenumIDList">Address that receives a pointer to the IEnumIDList interface of the enumeration object created by this method.</param>
        /// <returns>If successful, returns S_OK; otherwise returns S_FALSE.</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int EnumObjects(nint hwnd, int grfFlags, out nint ppenumIDList);
        /// <summary>
        /// Retrieves a specified ShellFolder object
        /// </summary>
        /// <param name="pidl">A PIDL (item identifier list) that identifies the subfolder relative to this folder.</param>
        /// <param name="pbc">Optional</param>
        /// <param name="riid">Identifier of the interface to return. (IID_IShellFolder or IID_IUnknown.)</param>
        /// <param name="ppv">Address that receives the interface pointer.</param>
        /// <returns>If successful, returns S_OK;</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int BindToObject(nint pidl, nint pbc, ref Guid riid, out nint ppv);

        /// <summary>
        /// Requests a pointer to an object's storage interface. 
        /// </summary>
        /// <param name="pidl">A PIDL (item identifier list) that identifies the subfolder relative to this folder.</param>
        /// <param name="pbc">Optional</param>
        /// <param name="riid">ID of the storage interface to retrieve.</param>
        /// <param name="ppv">When the method returns, contains a pointer to the requested storage interface.</param>
        /// <returns>If successful, returns S_OK;</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int BindToStorage(nint pidl, nint pbc, ref Guid riid, out nint ppv);

        /// <summary>
        /// Determines the relative order of two file objects or folders, given their item identifier lists. Return zero if identical, negative if pidl1 less then pidl2, positive if pidl1 greater then pidl2.
        /// </summary>
        /// <param name="lParam">Value that specifies how the comparison should be performed. The lower <see cref="ushort"/> Is the column number to be used when sorting If the values are equal, use the first column. Can be zero to specify the default value. Sometimes used in a Win32 default CompareFunc(LPARAM lParam1,LPARAM lParam2,LPARAM lParamSort). However, it does follow common UI conventions, such as lParamSort = MAKELONG(iColumn, fSortAscending) When this function is cast as the Shell compare function PFNLVCOMPARE, this value corresponds to the value of lParamSort.</param>
        /// <param name="pidl1">The pointer to the first item's ITEMIDLIST structure.</param>
        /// <param name="pidl2">The pointer to the second item's ITEMIDLIST structure.</param>
        /// <returns>if identical 0, if <see cref="pidl1"/> is less then <see cref="pidl2"/> negative, if <see cref="pidl1"/> is greater then <see cref="pidl2"/> positive.</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CompareIDs(int lParam, nint pidl1, nint pidl2);
        /// <summary>
        /// Requests an object that can be used to interact with the folder. 
        /// </summary>
        /// <param name="hwndOwner">Optional. A handle to the owner window for the view object. If a Shell folder must display a user interface as part of the view creation process, it uses this window as the owner.</param>
        /// <param name="riid">Identifier of the view object to retrieve. (IID_IDropTarget, IID_IContextMenu or IID_IShellView.)</param>
        /// <param name="ppv">When the method returns, contains the address of a pointer to the view object specified in <see cref="riid"/>.</param>
        /// <returns>if successful, returns S_OK;</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateViewObject(nint hwndOwner, ref Guid riid, out nint ppv);

        /// <summary>
        /// Retrieves the attributes of one or more file objects or subfolders.
        /// </summary>
        /// <param name="cidl">The number of file objects or subfolders in the array pointed to by the <see cref="apidl"/> parameter.</param>
        /// <param name="apidl">Address of an array of pointers to ITEMIDLIST structures, each of which uniquely identifies a file object or subfolder relative to the parent folder.</param>
        /// <param name="rgfInOut">Contains the SFGAO values that you want to test for. The values may be from one or more of the SFGAO values.</param>
        /// <returns>If successful, returns S_OK;</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetAttributesOf(uint cidl, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] nint[] apidl, ref uint rgfInOut);
        
        /// <summary>
        /// Retrieves an OLE interface that can be used to carry out actions on the specified file objects or folders.
        /// </summary>
        /// <param name="hwndOwner">The handle to the owner window that a client object should specify if it displays a user interface. This parameter can be <see cref="nint.Zero"/></param>
        /// <param name="cidl">The number of file objects or subfolders specified in the apidl parameter.</param>
        /// <param name="apidl">The address of an array of pointers to ITEMIDLIST structures, each of which uniquely identifies a file object or subfolder relative to the parent folder.</param>
        /// <param name="riid">Identifier of the COM interface to retrieve.</param>
        /// <param name="rgfReserved">Reserved. </param>
        /// <param name="ppv">When the method returns, contains the interface pointer requested in <paramref name="riid"/>.</param>
        /// <returns>If successful, returns S_OK;</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetUIObjectOf(nint hwndOwner, uint cidl, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] nint[] apidl, ref Guid riid, ref uint rgfReserved, out nint ppv);
        /// <summary>
        /// Retrieves the display name for the specified file object or subfolder.
        /// </summary>
        /// <param name="pidl">A pointer to an ITEMIDLIST structure (PIDL) that uniquely identifies the file object or subfolder relative to the parent folder.</param>
        /// <param name="uFlags">Flags used to request the type of display name to return.</param>
        /// <param name="pName">A pointer to a STRRET structure in which to return the display name. The shell allocates the memory for the string. When you no longer need this allocation, call the STRRET_Clear() function to free the memory</param>
        /// <returns>If successful, returns S_OK;</returns>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetDisplayNameOf(nint pidl, uint uFlags, out ShellApi.STRRET pName);

        /// <summary>
        /// Sets the display name of a file object or subfolder, changing the item identifier in the process.
        /// </summary>
        /// <param name="hwnd">A handle to the owner window of any dialog or message boxes that the client displays.</param>
        /// <param name="pidl">A pointer to the item's ITEMIDLIST structure.</param>
        /// <param name="pszName">A pointer to a null-terminated string that specifies the new display name.</param>
        /// <param name="uFlags">Flags indicating the type of name specified by the <paramref name="pszName"/> parameter. Normal names, for example, might be legal, but not parseable.</param>
        /// <param name="ppidlOut">If the object's unique identifier changed because of the name change, then SetNameOf returns the pointer to that new identifier. If the identifier does not change, the identifier pointed to by <paramref name="ppidlOut"/> is NULL.</param>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetNameOf(nint hwnd, nint pidl, [MarshalAs(UnmanagedType.LPWStr)] string pszName, uint uFlags, out nint ppidlOut);
    }
}
