/*
 * Wraps the HTC light sensor: OpenSensor opens it through HtcSensorNative, ReadLevel turns each
 * raw reading into a scaled level, and ReleaseResources closes the handle once and zeroes it.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class HtcSensor : PowerMonitorBase
{
	[DllImport("HTCSensorSDK", EntryPoint = "HTCSensorGetDataOutput")]
	private static extern IntPtr HTCSensorGetDataOutput(IntPtr handle, out SensorReading reading);

	private HtcSensor(IntPtr handle)
	{
		this.handle = handle;
	}

	public static HtcSensor OpenSensor()
	{
		return new HtcSensor(HtcSensorNative.HTCSensorOpen(SensorKind.Light));
	}

	public SensorReading ReadDataOutput()
	{
		SensorReading result;
		// The native return value is ignored; the result is whatever the call wrote into the out
		// reading.
		HtcSensor.HTCSensorGetDataOutput(this.handle, out result);
		return result;
	}

	public override double ReadLevel()
	{
		// This scales the raw reading linearly. Example: a level of 3600 gives about 3.63.
		return this.ReadDataOutput().Level / 3600.0 * 3.6298076923076925;
	}

	protected override void ReleaseResources(bool disposing)
	{
		base.ReleaseResources(disposing);
		if (this.handle != IntPtr.Zero)
		{
			HtcSensorNative.HTCSensorClose(this.handle);
			this.handle = IntPtr.Zero;
		}
	}

	private IntPtr handle;
}
