/// <summary>
/// Reads a three-axis acceleration from a device through DeviceIoControl, opening and closing the
/// device handle on every call. Open sends one control code before handing out an instance, and
/// GetAcceleration reads three ints, remaps them and scales them. ReleaseResources sends another
/// control code after the base cleanup.
/// </summary>
internal sealed class SensorReader : OrientationMonitorBase
{
	private SensorReader()
	{
	}

	public static SensorReader Open()
	{
		// A failing call throws InvalidOperationException here, so no instance is returned.
		SensorReader.DeviceIoControl(1102, new int[1], new int[1]);
		return new SensorReader();
	}

	private static void DeviceIoControl(int ioControlCode, int[] inBytes, int[] outBytes)
	{
		System.IntPtr intPtr = NativeDevice.CreateFile(StringResources.ReadResourceString(-156589133), 0, 0, System.IntPtr.Zero, AccessMode.OpenExisting, 0, System.IntPtr.Zero);
		// -1 is the invalid-handle value that CreateFile returns on failure.
		if(intPtr == (System.IntPtr)(-1))
		{
			throw new System.InvalidOperationException(StringResources.ReadResourceString(-156590063));
		}
		try
		{
			int num = 0;
			// Buffer sizes are given in bytes, four per int; a false return is turned into
			// InvalidOperationException.
			if(!NativeDevice.DeviceIoControl(intPtr, ioControlCode, inBytes, 4 * inBytes.Length, outBytes, 4 * outBytes.Length, ref num, System.IntPtr.Zero))
			{
				throw new System.InvalidOperationException(StringResources.ReadResourceString(-156590067));
			}
		}
		finally
		{
			// Runs in finally, so the handle is closed even when the control call throws.
			NativeDevice.CloseHandle(intPtr);
		}
	}

	public override Vector3 GetAcceleration()
	{
		int[] array = new int[3];
		Vector3 result = default(Vector3);
		SensorReader.DeviceIoControl(1015, new int[1], array);
		// The device's first and second values are swapped into Y and X, and the third is negated
		// into Z before scaling.
		result.SetX(array[1]);
		result.SetY(array[0]);
		result.SetZ(-array[2]);
		return result.Scale(0.03311724137931035);
	}

	protected override void ReleaseResources(bool disposing)
	{
		base.ReleaseResources(disposing);
		// Sends its control code only after the base has released its resources; a failure throws
		// from here.
		SensorReader.DeviceIoControl(1103, new int[1], new int[1]);
	}
}
