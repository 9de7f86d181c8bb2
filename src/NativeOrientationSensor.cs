/*
 * Reads the HTC tilt sensor as an acceleration vector for OrientationMonitorBase. OpenSensor first
 * sets a named event and then opens the sensor through HtcSensorNative; ReleaseResources closes
 * the sensor and sets a second named event, both names read from StringResources. GetAcceleration
 * turns each raw reading into a Vector3 whose dominant axis gives the orientation.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class NativeOrientationSensor : OrientationMonitorBase
{
	[DllImport("HTCSensorSDK", EntryPoint = "HTCSensorGetDataOutput")]
	private static extern IntPtr HTCSensorGetDataOutput(IntPtr handle, out AccelerationReading reading);

	[DllImport("coredll", EntryPoint = "CloseHandle")]
	private static extern bool CloseHandle(IntPtr handle);

	[DllImport("coredll", EntryPoint = "CreateEvent", SetLastError = true)]
	private static extern IntPtr CreateEvent(IntPtr attributes, bool manualReset, bool initialState, string name);

	/// <summary>
	/// EventModify takes a function code; SignalEvent passes 3, the code for setting the event.
	/// </summary>
	[DllImport("coredll", EntryPoint = "EventModify", SetLastError = true)]
	private static extern bool EventModify(IntPtr hEvent, uint function);

	/// <summary>
	/// The base constructor reads before the handle is stored, so the starting orientation is read
	/// again here, from the sensor itself.
	/// </summary>
	private NativeOrientationSensor(IntPtr handle)
	{
		this.handle = handle;
		this.currentOrientation = this.GetAcceleration().GetDominantDirection();
	}

	protected override void ReleaseResources(bool disposing)
	{
		base.ReleaseResources(disposing);
		// Zeroing the handle after closing it makes a repeated release harmless.
		if (this.handle != IntPtr.Zero)
		{
			HtcSensorNative.HTCSensorClose(this.handle);
			this.handle = IntPtr.Zero;
		}
		// The event is created manual-reset and unsignalled, set, and its handle closed straight
		// away; any other holder of the same name sees it set.
		IntPtr hEvent = NativeOrientationSensor.CreateEvent(IntPtr.Zero, true, false, StringResources.ReadResourceString(-156589872));
		NativeOrientationSensor.SignalEvent(hEvent);
		NativeOrientationSensor.CloseHandle(hEvent);
	}

	private static bool SignalEvent(IntPtr hEvent)
	{
		return NativeOrientationSensor.EventModify(hEvent, 3U);
	}

	public AccelerationReading ReadDataOutput()
	{
		AccelerationReading result;
		// The native return value is ignored; result holds whatever the call wrote.
		NativeOrientationSensor.HTCSensorGetDataOutput(this.handle, out result);
		return result;
	}

	public static NativeOrientationSensor OpenSensor()
	{
		IntPtr hEvent = NativeOrientationSensor.CreateEvent(IntPtr.Zero, true, false, StringResources.ReadResourceString(-156589874));
		NativeOrientationSensor.SignalEvent(hEvent);
		NativeOrientationSensor.CloseHandle(hEvent);
		IntPtr handle = HtcSensorNative.HTCSensorOpen(SensorKind.Tilt);
		return new NativeOrientationSensor(handle);
	}

	public override Vector3 GetAcceleration()
	{
		Vector3 result = default(Vector3);
		AccelerationReading reading = this.ReadDataOutput();
		result.SetX(reading.X);
		result.SetY(reading.Y);
		result.SetZ(reading.Z);
		// Each raw component is multiplied by 0.0098, so a raw 1000 becomes 9.8; Scale returns a
		// new struct.
		return result.Scale(0.0098);
	}

	private IntPtr handle;
}
