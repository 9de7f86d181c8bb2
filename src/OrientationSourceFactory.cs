/*
 * Tries SensorReader, then the HTC tilt sensor, ignoring any exception from either, and returns
 * null if both fail.
 */
using System;

public static class OrientationSourceFactory
{
	public static IOrientationSource CreateOrientationSource()
	{
		try
		{
			return SensorReader.Open();
		}
		catch (Exception)
		{
		}
		try
		{
			return NativeOrientationSensor.OpenSensor();
		}
		catch (Exception)
		{
		}
		return null;
	}
}
