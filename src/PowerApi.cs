using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// Native methods declarations.
/// </summary>
public sealed class PowerApi
{
    /// <summary>
    /// Puts the system in the specified power state.
    /// </summary>
    /// <param name="pwsPowerState">Specifies the power state.</param>
    /// <param name="stateFlags">Power-state flags (POWER_STATE_...) naming the state to enter, e.g. 0x10000 (POWER_STATE_ON).</param>
    /// <param name="options">Options for the transition, e.g. 0x1000 (POWER_FORCE) to force it.</param>
    /// <returns>If the function fails, the return value is 0. To get extended error information, call GetLastError.</returns>
    [DllImport("coredll.dll", SetLastError = true)]
    public static extern int SetSystemPowerState(string pwsPowerState, int stateFlags, int options);

    /// <summary>
    /// Sends a power policy notification to the power manager.
    /// </summary>
    /// <param name="message">The notification.</param>
    /// <param name="data">Data for the notification.</param>
    [DllImport("coredll.dll")]
    public static extern int PowerPolicyNotify(PowerPolicyNotification message, int data);

    /// <summary>
    /// Sets the power requirement for a specified power device.
    /// </summary>
    /// <param name="pvDevice">Pointer to a null-terminated power device.</param>
    /// <param name="DeviceDx">Power requirement for the device.</param>
    /// <param name="dwFlags">Must be a set of one or more power flags.</param>
    /// <param name="pvSystemState">Reserved for future use.</param>
    /// <param name="cbSystemState">Reserved for future use.</param>
    /// <returns>The function returns a handle to the device requirement list on success, or NULL on failure.</returns>
    [DllImport("coredll.dll", SetLastError = true)]
    public static extern IntPtr SetPowerRequirement(string pvDevice, DevicePowerState DeviceDx, uint dwFlags, IntPtr pvSystemState, ulong cbSystemState);

    /// <summary>
    /// Releases a power requirement that was set with a prior call to the SetPowerRequirement function.
    /// </summary>
    /// <param name="hPowerReq">Handle to the device requirement list whose power state you want to release.</param>
    [DllImport("coredll.dll", SetLastError = true)]
    public static extern int ReleasePowerRequirement(IntPtr hPowerReq);

    /// <summary>
    /// Retrieves device-specific information about a specified device.
    /// </summary>
    /// <param name="hdc">Handle to a device context (DC).</param>
    /// <param name="nIndex">Specifies the item to return.</param>
    /// <returns>If the function succeeds, the return value specifies the value of the desired item.</returns>
    [DllImport("coredll.dll")]
    public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

    /// <summary>
    /// Resets the system idle timer so the device does not suspend or dim for inactivity; it has to
    /// be called repeatedly to keep having an effect.
    /// </summary>
    [DllImport("coredll.dll")]
    public static extern void SystemIdleTimerReset();

    /// <summary>
    /// Power manager notifications sent with PowerPolicyNotify.
    /// </summary>
    public enum PowerPolicyNotification
    {
        UnattendedMode = 3,
        SuspendKeyPressed = 4
    }

    /// <summary>
    /// Device power states, from full on (D0) to off (D4).
    /// </summary>
    public enum DevicePowerState
    {
        D0 = 0,
        D1 = 1,
        D2 = 2,
        D3 = 3,
        D4 = 4
    }

    /// <summary>
    /// Determines if the screen is at most 240 pixels wide.
    /// </summary>
    public static bool IsSmallScreen = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width <= 240;

    /// <summary>
    /// Gets the directory of the executing assembly.
    /// </summary>
    public static string GetAppDirectory()
    {
        // CodeBase is a file:// URI on the desktop framework and Mono (a plain path only on the
        // Compact Framework), so it goes through Uri to get the local path.
        return Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
    }
}
