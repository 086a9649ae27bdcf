namespace IWshRuntimeLibrary
{
    /// <summary>
    /// This is an embedded COM interface. The GUID and DispId 1002 must match the COM interface, or
    /// the late-bound CreateShortcut call fails. It is declared IDispatch-only, so the call goes by
    /// DispId rather than by a vtable slot that this one-method declaration would get wrong.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("F935DC21-1CF0-11D0-ADB9-00C04FD58A0B")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShell
    {

        [System.Runtime.InteropServices.DispIdAttribute(1002)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        object CreateShortcut([System.Runtime.InteropServices.InAttribute()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PathLink);
    }
}
