using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives MainForm through its own handlers, as its buttons, menus and timers do; the clock-bound
/// steps run against an alarm time set relative to now.
/// </summary>
public class MainFormTests : IDisposable
{
	const string Accel = "SLEEPSENSE_ACCEL_SAMPLES";
	MainForm form;
	string samples;

	public void Dispose()
	{
		if (form != null && !form.IsDisposed)
		{
			form.Close();
			form.Dispose();
		}
		// The program ends after Quit; here the closed window's timers must not tick on.
		foreach (string timer in new[] { "ticker", "_sleepChecker", "_powerOffResetter", "blinker" })
			((Timer)Field(timer)).Enabled = false;
		// With no sound device a sound never ends by itself, and the closed window stops only a loop.
		foreach (string player in new[] { "AlarmPlayer", "DetectorPlayer", "DeactivatorPlayer" })
			((OpenNETCF.Media.SoundPlayer)Field(player)).Stop();
		Environment.SetEnvironmentVariable(Accel, null);
		if (samples != null) File.Delete(samples);
	}

	/// <summary>Opens the window over accelerometer samples (none: no sensor at all).</summary>
	void Open(params string[] lines)
	{
		if (lines.Length > 0)
		{
			samples = Path.GetTempFileName();
			File.WriteAllLines(samples, lines);
			Environment.SetEnvironmentVariable(Accel, samples);
		}
		form = new MainForm();
		form.Show();
	}

	object Field(string name)
	{
		return typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
	}

	void SetField(string name, object value)
	{
		typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
	}

	object Call(string name)
	{
		MethodInfo method = typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
		return method.Invoke(form, method.GetParameters().Length == 0 ? null : new object[] { form, EventArgs.Empty });
	}

	string Text(string control)
	{
		return ((Control)Field(control)).Text;
	}

	SleepLog Log
	{
		get { return (SleepLog)Field("sleepLog"); }
	}

	/// <summary>The whole night's score: a run of ticks may cross into a new minute's line.</summary>
	int Score
	{
		get { return Enumerable.Range(0, Log.Count).Sum(i => Log[i].Second); }
	}

	bool Ringing
	{
		get { return ((Timer)Field("blinker")).Enabled; }
	}

	static DateTime Minute(DateTime time)
	{
		return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
	}

	void SetAlarm(DateTime time)
	{
		((DateTimePicker)Field("_dateTimePickerAlarmTime")).Value = time;
	}

	[Fact]
	public void OpensInStartStateAndQuitReleasesWhatLoadTook()
	{
		Open();
		Assert.Equal("Start", Text("_buttonAlarmStartStop"));
		Assert.Equal("Graph", Text("_buttonGraphStarStop"));
		Assert.Equal("08:00", ((DateTimePicker)Field("_dateTimePickerAlarmTime")).Value.ToString("HH:mm"));
		Assert.False(string.IsNullOrEmpty(Text("labelStatus")));
		Assert.Equal(new[] { "Graph", "Settings" }, form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
		Assert.Equal(new[] { "Save Graph", "Save Log", "-", "Quit" }, form.Menu.MenuItems[1].MenuItems.Cast<MenuItem>().Select(m => m.Text));
		Assert.IsType<DefaultOrientationSource>(Field("orientationSource"));
		((TrackBar)Field("_trackBarAlarmVolume")).Value = 1234;
		OpenNETCF.Media.SystemSound.SetVolume(99);
		Call("menuItemSettingsQuit_Click");
		Assert.True(form.IsDisposed);
		Assert.Null(Field("orientationSource"));
		Assert.Equal(1234, OpenNETCF.Media.SystemSound.GetVolume());
	}

	[Fact]
	public void RecordingScoresMovementLoopsTheSoundAndStopClearsTheLog()
	{
		Open("0 0 -296", "100 0 -296", "200 0 -296", "100 0 -296", "0 0 -296", "100 0 -296", "200 0 -296", "100 0 -296", "0 0 -296");
		Call("_buttonAlarmStartStop_Click");
		Assert.NotEqual("Start", Text("_buttonAlarmStartStop"));
		bool looped = false;
		for (int i = 0; i < 8; i++)
		{
			Call("Ticker_Tick");
			looped |= (bool)Field("isMotionSoundLooping");
		}
		int moved = Score;
		Assert.True(moved > 0);
		Assert.True(looped);
		// Then still, staying on the last sample: once the baseline has caught up, the score holds
		// and the motion sound stops.
		for (int i = 0; i < 12; i++) Call("Ticker_Tick");
		moved = Score;
		for (int i = 0; i < 5; i++) Call("Ticker_Tick");
		Assert.Equal(moved, Score);
		Assert.False((bool)Field("isMotionSoundLooping"));
		Call("_buttonAlarmStartStop_Click");
		Assert.Equal("Start", Text("_buttonAlarmStartStop"));
		Assert.Equal(0, Log.Count);
		Assert.False((bool)Field("isMotionSoundLooping"));
	}

	[Theory]
	[InlineData("0 0 -296", "0 0 -296")]     // face up and still
	[InlineData("0 296 0", "200 296 0")]     // upright, even while moving
	public void RecordingDoesNotScoreAStillOrUprightDevice(string first, string second)
	{
		Open(first, second, first, second, first, second);
		Call("_buttonAlarmStartStop_Click");
		for (int i = 0; i < 6; i++) Call("Ticker_Tick");
		Assert.Equal(0, Log.GetLastLine().Second);
		Assert.False((bool)Field("isMotionSoundLooping"));
	}

	/// <summary>
	/// A night from 7 h 45 min ago to now, with a light-sleep minute of 1000 inside the search span
	/// before the wake window; the alarm is 10 minutes from now, or at 23:59:59 when that is sooner
	/// (the alarm is always today).
	/// </summary>
	void ShowGraphOverANight(int lastMinute)
	{
		DateTime now = Minute(DateTime.Now);
		SetAlarm(now.AddMinutes(10).Date == now.Date ? now.AddMinutes(10) : now.Date.AddDays(1).AddSeconds(-1));
		for (int ago = 465; ago > 0; ago--)
			Log.Add(now.AddMinutes(-ago), ago == 40 ? 1000 : 0);
		Log.Add(now, lastMinute);
		Call("_buttonGraphStarStop_Click");
		Assert.False(Ringing);
	}

	[Theory]
	[InlineData(2000, true)]   // moving at least as much as the candidate, lighter than average
	[InlineData(500, false)]   // less than the candidate
	[InlineData(5000, false)]  // at the cap: awake, not light sleep
	public void SleepCheckWakesOnALightSleepMinuteInsideTheWindow(int lastMinute, bool rings)
	{
		Open();
		ShowGraphOverANight(lastMinute);
		Call("_sleepChecker_Tick");
		Assert.Equal(rings, Ringing);
		Assert.Equal(Log[0].DateTime, (DateTime)Field("Asleep"));
	}

	[Fact]
	public void AlarmRingsAtTheSetMinuteWithRisingVolumeAndHideGraphStopsIt()
	{
		Open();
		((TrackBar)Field("_trackBarAlarmVolume")).Value = 800;
		Assert.Equal(800, OpenNETCF.Media.SystemSound.GetVolume());
		ShowGraphOverANight(0);
		Call("_sleepChecker_Tick");
		Assert.False(Ringing);
		// The tick must read the minute the alarm was set to: again if the minute turned meanwhile.
		DateTime set;
		do
		{
			set = DateTime.Now;
			SetAlarm(set);
			Call("_powerOffResetter_Tick");
		} while (Minute(DateTime.Now) != Minute(set));
		Assert.True(Ringing);
		Assert.Equal(100, OpenNETCF.Media.SystemSound.GetVolume());
		Call("blinker_Tick");
		Assert.Equal(200, OpenNETCF.Media.SystemSound.GetVolume());

		Call("_buttonGraphStarStop_Click");
		Assert.False(Ringing);
		Assert.Equal(800, OpenNETCF.Media.SystemSound.GetVolume());
		// Onset 7 h 45 min before the wake, a minute more if the clock turned since: whole hours, then
		// the minutes.
		int minutes = ((DateTime)Field("AlarmGiven") - Log[0].DateTime).Minutes;
		Assert.InRange(minutes, 45, 59);
		string slept = StringResources.ReadResourceString(-156588272)
			+ 7.ToString(StringResources.ReadResourceString(-156588283)) + StringResources.ReadResourceString(-156588275)
			+ minutes.ToString(StringResources.ReadResourceString(-156588042)) + StringResources.ReadResourceString(-156588033);
		Assert.Contains(slept, Text("labelStatus"));
	}

	/// <summary>
	/// Answers the file dialog with the given path and closes the message box after it, on the
	/// form's own thread while the dialog runs. After ten seconds it closes whatever is still open,
	/// so a dialog it cannot answer fails the test instead of hanging it.
	/// </summary>
	void AnswerDialogsWith(string path)
	{
		Timer idle = new Timer { Interval = 500 };
		int ticks = 0;
		idle.Tick += (s, e) =>
		{
			bool giveUp = ++ticks > 20;
			if (giveUp) idle.Dispose();
			foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Visible).ToList())
			{
				ComboBox name = Controls(open).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle != ComboBoxStyle.DropDownList);
				Button button = Controls(open).OfType<Button>().FirstOrDefault(b => b.Text == (name != null ? "Save" : "OK"));
				if (giveUp) open.Close();
				if (giveUp || button == null) continue;
				if (name != null)
					name.Text = path;
				else
					idle.Dispose();
				button.PerformClick();
			}
		};
		idle.Start();
	}

	static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
	{
		foreach (Control child in parent.Controls)
		{
			yield return child;
			foreach (Control grandChild in Controls(child)) yield return grandChild;
		}
	}

	[Fact]
	public void SaveGraphWritesAPngOfTheNightAndSaveLogACsvLineAMinute()
	{
		Open();
		ShowGraphOverANight(3000);
		// Names of this run's own, so that two runs at once do not share the files.
		string png = Path.Combine(Path.GetTempPath(), "sleepsense-graph-" + Guid.NewGuid() + ".png");
		string csv = Path.Combine(Path.GetTempPath(), "sleepsense-log-" + Guid.NewGuid() + ".csv");
		AnswerDialogsWith(png);
		Call("menuItemSettingsSaveGraph_Click");
		AnswerDialogsWith(csv);
		int logged = Log.Count;
		Call("menuItemSettingsSaveLog_Click");

		using (Bitmap graph = new Bitmap(png))
		{
			Assert.Equal(ImageFormat.Png.Guid, graph.RawFormat.Guid);
			// The white curve's highest point is the last minute's 3000 of 5000, wherever a minute
			// that turned while saving moves the curve across; a blank graph has no such row.
			int bottom = graph.Height - 1, peak = bottom - 3000 * bottom / 5000;
			int top = Enumerable.Range(0, graph.Height).FirstOrDefault(y => Enumerable.Range(0, graph.Width).Any(x => graph.GetPixel(x, y).GetBrightness() > 0.9f));
			Assert.InRange(top, peak - 2, peak + 2);
		}
		// A line a minute: the minute may turn while the log is saved, adding a line.
		Assert.InRange(File.ReadAllLines(csv).Length, logged, Log.Count);
		File.Delete(png);
		File.Delete(csv);
	}
}
