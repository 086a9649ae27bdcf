namespace IWshRuntimeLibrary
{
    /// <summary>
    /// This is an embedded COM interface. The GUID and DispId 1002 must match the COM interface, or
    /// the late-bound CreateShortcut call fails.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("F935DC21-1CF0-11D0-ADB9-00C04FD58A0B")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IWshShell
    {

        [System.Runtime.InteropServices.DispIdAttribute(1002)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        object CreateShortcut([System.Runtime.InteropServices.InAttribute()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PathLink);
    }
}
