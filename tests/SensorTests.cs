using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The sensor factories over the device stand-ins (stubs/coredll.c, stubs/HTCSensorSDK.c), the
/// change events through the message window.
/// </summary>
public class SensorTests : IDisposable
{
	const string Accel = "SLEEPSENSE_ACCEL_SAMPLES", Level = "SLEEPSENSE_LEVEL_SAMPLES", Htc = "SLEEPSENSE_HTC_SAMPLES";
	// Accelerometer driver samples, in the order the driver answers: the program takes X from the
	// second number, Y from the first and Z from the third negated, 296 counts being about 1 g.
	const string FaceUp = "0 0 -296", OnSide = "0 296 0";

	readonly System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();

	public void Dispose()
	{
		Environment.SetEnvironmentVariable(Accel, null);
		Environment.SetEnvironmentVariable(Level, null);
		files.ForEach(File.Delete);
	}

	void SetSamples(string variable, params string[] lines)
	{
		string path = Path.GetTempFileName();
		files.Add(path);
		File.WriteAllLines(path, lines);
		Environment.SetEnvironmentVariable(variable, path);
	}

	/// <summary>Pumps this thread's messages until done or the time is up.</summary>
	static bool Pump(Func<bool> done, int milliseconds)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.ElapsedMilliseconds < milliseconds)
		{
			Application.DoEvents();
			Thread.Sleep(20);
		}
		return done();
	}

	static string TypeName(object o)
	{
		return o == null ? null : o.GetType().Name;
	}

	static string[] Open()
	{
		IOrientationSource orientation = OrientationSourceFactory.CreateOrientationSource();
		ILoadMonitor load = SensorFactory.CreateSensor();
		string[] names = { TypeName(orientation), TypeName(load) };
		if (orientation != null) orientation.Dispose();
		if (load != null) load.Dispose();
		return names;
	}

	// The HTC SDK stand-in is absent in this process (it is settled once per process, when first
	// called); HtcSdkComesFirstWhenPresent covers the rows with it.
	[Theory]
	[InlineData(true, true, "SensorReader", "BatteryMonitor")]
	[InlineData(false, false, null, null)]
	public void FactoriesFallBackToNullWithoutDevices(bool accel, bool level, string orientation, string load)
	{
		if (accel) SetSamples(Accel, FaceUp);
		if (level) SetSamples(Level, "3");
		Assert.Equal(new[] { orientation, load }, Open());
	}

	[Fact]
	public void HtcSdkComesFirstWhenPresent()
	{
		if (Environment.GetEnvironmentVariable(Htc) == null)
		{
			// Runs this test again in a child test run that has the HTC SDK from its start.
			string runner = Path.GetFullPath(Environment.GetCommandLineArgs()[0]);
			string tests = new Uri(typeof(SensorTests).Assembly.CodeBase).LocalPath;
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + runner + "\" \"" + tests + "\" -noshadow -method SensorTests.HtcSdkComesFirstWhenPresent");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			SetSamples(Htc, "0 0 1000 3600");
			start.EnvironmentVariables[Htc] = Environment.GetEnvironmentVariable(Htc);
			Environment.SetEnvironmentVariable(Htc, null);
			using (Process child = Process.Start(start))
			{
				string output = child.StandardOutput.ReadToEnd();
				child.WaitForExit();
				Assert.True(child.ExitCode == 0 && output.Contains("Total: 1, Errors: 0, Failed: 0"), output);
			}
			return;
		}
		// The driver before the SDK's tilt sensor; the SDK's light sensor before the level driver.
		SetSamples(Accel, FaceUp);
		SetSamples(Level, "3");
		Assert.Equal(new[] { "SensorReader", "HtcSensor" }, Open());
		Environment.SetEnvironmentVariable(Accel, null);
		Assert.Equal(new[] { "NativeOrientationSensor", "HtcSensor" }, Open());
		using (IOrientationSource tilt = OrientationSourceFactory.CreateOrientationSource())
		{
			Assert.Equal(9.8, tilt.GetAcceleration().GetZ(), 6);
			// Face up from its first reading: the polling thread finds no change to report.
			int changed = 0;
			tilt.AddOrientationChangedHandler(delegate { changed++; });
			Assert.False(Pump(() => changed > 0, 3500));
		}
	}

	// The first sample is read when the source opens; the polling thread then reads one a second.
	// Direction X must be read three times running to count: an up reading between restarts it.
	[Theory]
	[InlineData(new[] { OnSide, OnSide, FaceUp, OnSide, FaceUp }, false)]
	[InlineData(new[] { OnSide, OnSide, OnSide }, true)]
	public void OrientationChangesOnceANewDirectionHoldsForThreeReadings(string[] readings, bool changes)
	{
		string[] lines = new string[readings.Length + 1];
		lines[0] = FaceUp;
		readings.CopyTo(lines, 1);
		SetSamples(Accel, lines);
		using (IOrientationSource source = OrientationSourceFactory.CreateOrientationSource())
		{
			int changed = 0, thread = -1;
			source.AddOrientationChangedHandler(delegate
			{
				changed++;
				thread = Thread.CurrentThread.ManagedThreadId;
			});
			Assert.Equal(changes, Pump(() => changed > 0, readings.Length * 1000 + 1000));
			if (changes)
			{
				Assert.Equal(1, changed);
				Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
				Assert.Equal(DeviceOrientation.PositiveX, source.GetOrientation());
			}
		}
	}

	[Fact]
	public void LevelChangeReachesTheHandlerOnTheThreadThatCreatedTheMonitor()
	{
		// Index 14 of the level table is 350, VeryHigh; the first index is read by the test read.
		SetSamples(Level, "0", "14");
		using (ILoadMonitor monitor = SensorFactory.CreateSensor())
		{
			LoadLevel level = LoadLevel.Low;
			int thread = -1;
			monitor.AddLoadChangedHandler(delegate(ILoadMonitor m)
			{
				level = m.GetLevel();
				thread = Thread.CurrentThread.ManagedThreadId;
			});
			Assert.True(Pump(() => thread != -1, 3000));
			Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
			Assert.Equal(LoadLevel.VeryHigh, level);
		}
	}
}
