/*
 * Reads a level from a native device by opening it, sending one control request with one-int input
 * and output buffers, and closing it again. The returned integer is then mapped through
 * LevelTable. Open and query failures throw InvalidOperationException, and ReadLevel repeats the
 * whole sequence on every call.
 */
using System;

/// <summary>
/// Reads the sensor level from the device driver.
/// </summary>
internal sealed class BatteryMonitor : PowerMonitorBase
{
    /// <summary>
    /// Indexed directly by the raw device value; with 15 entries, any value outside 0 to 14 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static double[] LevelTable = new double[] { 0d, 1d, 3d, 10d, 30d, 50d, 75d, 115d, 150d, 185d, 220d, 255d, 290d, 325d, 350d };

    private BatteryMonitor()
    {
    }

    /// <summary>
    /// Creates the monitor after checking that the device can be queried.
    /// </summary>
    /// <returns>Instance of <c>BatteryMonitor</c> class.</returns>
    public static BatteryMonitor Create()
    {
        // The result is discarded: if the device cannot be opened or queried, Create throws
        // instead of returning an instance.
        ReadDeviceLevel();

        return new BatteryMonitor();
    }

    private static double ReadDeviceLevel()
    {
        IntPtr device = NativeDevice.CreateFile(StringResources.ReadResourceString(-156590043), 0, 0, IntPtr.Zero, AccessMode.OpenExisting, 0, IntPtr.Zero);

        if (device == new IntPtr(-1))
        {
            throw new InvalidOperationException(StringResources.ReadResourceString(-156590063));
        }

        int[] inBuffer = new int[1];
        int[] outBuffer = new int[1];

        try
        {
            int bytesReturned = 0;
            int inBufferSize = 4 * inBuffer.Length;
            int outBufferSize = 4 * outBuffer.Length;

            if (!NativeDevice.DeviceIoControl(device, 2228228, inBuffer, inBufferSize, outBuffer, outBufferSize, ref bytesReturned, IntPtr.Zero))
            {
                throw new InvalidOperationException(StringResources.ReadResourceString(-156590067));
            }
        }
        finally
        {
            NativeDevice.CloseHandle(device);
        }

        return LevelTable[outBuffer[0]];
    }

    public override double ReadLevel()
    {
        return ReadDeviceLevel();
    }
}
