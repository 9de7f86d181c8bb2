using System;
using System.Runtime.InteropServices;

/// <summary>
/// Opening and closing a sensor of the HTC sensor SDK. Each sensor class declares its own
/// HTCSensorGetDataOutput for the layout it reads.
/// </summary>
internal static class HtcSensorNative
{
	[DllImport("HTCSensorSDK", EntryPoint = "HTCSensorOpen")]
	public static extern IntPtr HTCSensorOpen(SensorKind kind);

	[DllImport("HTCSensorSDK", EntryPoint = "HTCSensorClose")]
	public static extern void HTCSensorClose(IntPtr handle);
}
