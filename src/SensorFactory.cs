/*
 * Returns the HTC light sensor, else a BatteryMonitor, else null; exceptions from either attempt
 * are ignored.
 */
using System;

public static class SensorFactory
{
	public static ILoadMonitor CreateSensor()
	{
		try
		{
			return HtcSensor.OpenSensor();
		}
		catch (Exception)
		{
		}
		try
		{
			return BatteryMonitor.Create();
		}
		catch (Exception)
		{
		}
		return null;
	}
}
