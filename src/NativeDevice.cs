using System;
using System.Runtime.InteropServices;

/// <summary>
/// The device driver calls from coredll: a driver is opened by name with CreateFile and asked
/// through DeviceIoControl, with buffers of ints.
/// </summary>
internal static class NativeDevice
{
    [DllImport("coredll.dll", SetLastError = true)]
    public static extern IntPtr CreateFile(string fileName, int desiredAccess, int shareMode, IntPtr securityAttributes, AccessMode creationDisposition, int flagsAndAttributes, IntPtr templateFile);

    [DllImport("coredll.dll", SetLastError = true)]
    public static extern bool DeviceIoControl(IntPtr device, int ioControlCode, int[] inBuffer, int inBufferSize, int[] outBuffer, int outBufferSize, ref int bytesReturned, IntPtr overlapped);

    [DllImport("coredll.dll", SetLastError = true)]
    public static extern bool CloseHandle(IntPtr handle);
}
