namespace IWshRuntimeLibrary {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// This is an embedded COM interop type whose identity comes from the GUID. It declares only
    /// CreateShortcut, at DispId 1002, and is IDispatch-only so the call goes by that DispId.
    /// </summary>
    [ComImport()]
    [Guid("F935DC21-1CF0-11D0-ADB9-00C04FD58A0B")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShell {
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [DispId(1002)]
        object CreateShortcut([In, MarshalAs(UnmanagedType.BStr)] string PathLink);
    }
}
