/*
 * Runs a motion-sensing alarm on a Windows CE device. While recording or while the graph is shown,
 * Ticker samples acceleration every 150 ms and adds motion time to the SleepLog line for the
 * current minute. Every five minutes, while TimeWindow reports the current time inside the window
 * for the alarm time, _sleepChecker tests the latest minute against the checks below and may start
 * the blinker. Every five seconds, _powerOffResetter starts the blinker at the exact alarm minute
 * and resets the idle timer. Each blinker tick flashes the LED, raises the volume a step and plays
 * the alarm until hiding the graph calls StopAlarm.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using OpenNETCF.Media;
using System.Text;
using System.Threading;
using System.Reflection;

public sealed class MainForm : System.Windows.Forms.Form {
    /// <summary>
    /// Each player is built from a wav file in the application directory when the form is
    /// constructed.
    /// </summary>
    SoundPlayer AlarmPlayer = new SoundPlayer(PowerApi.GetAppDirectory() + @"\alarm.wav");
    SoundPlayer DetectorPlayer = new SoundPlayer(PowerApi.GetAppDirectory() + @"\detector.wav");
    SoundPlayer DeactivatorPlayer = new SoundPlayer(PowerApi.GetAppDirectory() + @"\deactivator.wav");
    System.Windows.Forms.MainMenu mainMenu1;
    System.Windows.Forms.Timer ticker;
    System.ComponentModel.IContainer components;
    System.Windows.Forms.MenuItem menuItemGraph;
    System.Windows.Forms.MenuItem menuItemSettings;
    System.Windows.Forms.MenuItem menuItemSettingsSaveGraph;
    System.Windows.Forms.MenuItem menuItemSeparator;
    System.Windows.Forms.MenuItem menuItemSettingsQuit;
    System.Windows.Forms.MenuItem menuItemSettingsSaveLog;
    System.Windows.Forms.Label labelStatus;
    MyButton _buttonAlarmStartStop;
    MyButton _buttonGraphStarStop;
    System.Windows.Forms.DateTimePicker _dateTimePickerAlarmTime;
    System.Windows.Forms.PictureBox pictureBox;
    System.Windows.Forms.Timer _sleepChecker;
    System.Windows.Forms.Timer _powerOffResetter;
    System.Windows.Forms.Timer blinker = new System.Windows.Forms.Timer();
    System.Windows.Forms.TrackBar _trackBarAlarmVolume;
    System.Windows.Forms.Label labelAlarmVolume;

    System.Reflection.Assembly _assembly = System.Reflection.Assembly.GetExecutingAssembly();
    /// <summary>
    /// Handles from SetPowerRequirement in OnLoad; OnClosing releases both.
    /// </summary>
    IntPtr _hBL;
    IntPtr _hAHBL;
    /// <summary>
    /// Volume of the rising alarm; zero means the next blinker tick starts the ramp again from one
    /// eighth of the track bar value.
    /// </summary>
    int _currentAlarmVolume = 0;

    /// <summary>
    /// Set by StopAlarm; UpdateStatus shows it, and the time slept, only once it is past
    /// DateTime.MinValue.
    /// </summary>
    DateTime AlarmGiven;
    /// <summary>
    /// Stays at DateTime.MinValue until _sleepChecker sets it from the first log line; until then
    /// UpdateStatus shows only the designer text.
    /// </summary>
    DateTime Asleep = DateTime.MinValue;
    SleepLog sleepLog = null;
    IOrientationSource orientationSource = null;
    /// <summary>
    /// True while the motion sound is looping; StartMotionSound sets it and StopMotionSound
    /// clears it.
    /// </summary>
    bool isMotionSoundLooping;
    /// <summary>
    /// Set by the Start button; while true, the picker and graph button are disabled and Ticker
    /// plays the motion sounds.
    /// </summary>
    bool isRecordTaking;
    /// <summary>
    /// Ticker samples when either this or isRecordTaking is true; the alarm timers act only while
    /// this is true.
    /// </summary>
    bool isGraphDisplaied;
    /// <summary>
    /// Ticker treats a gap of more than 0.2 between the averages of these two as movement.
    /// </summary>
    MovingAverage movingAverageToSeeIfOnBody = new MovingAverage(2);
    MovingAverage movingAverageForChange = new MovingAverage(9);

    public MainForm() {
        InitializeComponent();
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if(disposing) {
            if(components != null) {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (MainForm));
        this.mainMenu1 = new System.Windows.Forms.MainMenu();
        this.menuItemGraph = new System.Windows.Forms.MenuItem();
        this.menuItemSettings = new System.Windows.Forms.MenuItem();
        this.menuItemSettingsSaveGraph = new System.Windows.Forms.MenuItem();
        this.menuItemSettingsSaveLog = new System.Windows.Forms.MenuItem();
        this.menuItemSeparator = new System.Windows.Forms.MenuItem();
        this.menuItemSettingsQuit = new System.Windows.Forms.MenuItem();
        this.ticker = new System.Windows.Forms.Timer();
        this.labelStatus = new System.Windows.Forms.Label();
        this._buttonGraphStarStop = new MyButton();
        this._dateTimePickerAlarmTime = new System.Windows.Forms.DateTimePicker();
        this.pictureBox = new System.Windows.Forms.PictureBox();
        this._sleepChecker = new System.Windows.Forms.Timer();
        this._powerOffResetter = new System.Windows.Forms.Timer();
        this._trackBarAlarmVolume = new System.Windows.Forms.TrackBar();
        this.labelAlarmVolume = new System.Windows.Forms.Label();
        this._buttonAlarmStartStop = new MyButton();
        this.SuspendLayout();
        // 
        // mainMenu1
        // 
        this.mainMenu1.MenuItems.Add(this.menuItemGraph);
        this.mainMenu1.MenuItems.Add(this.menuItemSettings);
        // 
        // menuItemGraph
        // 
        this.menuItemGraph.Text = "Graph";
        this.menuItemGraph.Click += new System.EventHandler(this.menuItemGraph_Click);
        // 
        // menuItemSettings
        // 
        this.menuItemSettings.MenuItems.Add(this.menuItemSettingsSaveGraph);
        this.menuItemSettings.MenuItems.Add(this.menuItemSettingsSaveLog);
        this.menuItemSettings.MenuItems.Add(this.menuItemSeparator);
        this.menuItemSettings.MenuItems.Add(this.menuItemSettingsQuit);
        this.menuItemSettings.Text = "Settings";
        // 
        // menuItemSettingsSaveGraph
        // 
        this.menuItemSettingsSaveGraph.Text = "Save Graph";
        this.menuItemSettingsSaveGraph.Click += new System.EventHandler(this.menuItemSettingsSaveGraph_Click);
        // 
        // menuItemSettingsSaveLog
        // 
        this.menuItemSettingsSaveLog.Text = "Save Log";
        this.menuItemSettingsSaveLog.Click += new System.EventHandler(this.menuItemSettingsSaveLog_Click);
        // 
        // menuItemSeparator
        // 
        this.menuItemSeparator.Text = "-";
        // 
        // menuItemSettingsQuit
        // 
        this.menuItemSettingsQuit.Text = "Quit";
        this.menuItemSettingsQuit.Click += new System.EventHandler(this.menuItemSettingsQuit_Click);
        // 
        // ticker
        // 
        this.ticker.Enabled = true;
        this.ticker.Interval = 150;
        this.ticker.Tick += new System.EventHandler(this.Ticker_Tick);
        // 
        // labelStatus
        // 
        this.labelStatus.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.labelStatus.ForeColor = System.Drawing.Color.MidnightBlue;
        this.labelStatus.Location = new System.Drawing.Point(3, 3);
        this.labelStatus.Name = "labelStatus";
        this.labelStatus.Size = new System.Drawing.Size(234, 159);
        this.labelStatus.Text = resources.GetString("labelStatus.Text");
        // 
        // _buttonGraphStarStop
        // 
        this._buttonGraphStarStop.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right)));
        this._buttonGraphStarStop.Location = new System.Drawing.Point(3, 238);
        this._buttonGraphStarStop.Name = "_buttonGraphStarStop";
        this._buttonGraphStarStop.Size = new System.Drawing.Size(234, 27);
        this._buttonGraphStarStop.TabIndex = 3;
        this._buttonGraphStarStop.Text = "Graph";
        this._buttonGraphStarStop.Click += new System.EventHandler(this._buttonGraphStarStop_Click);
        // 
        // _dateTimePickerAlarmTime
        // 
        this._dateTimePickerAlarmTime.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right)));
        this._dateTimePickerAlarmTime.CalendarFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
        this._dateTimePickerAlarmTime.CustomFormat = "HH:mm";
        this._dateTimePickerAlarmTime.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
        this._dateTimePickerAlarmTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this._dateTimePickerAlarmTime.Location = new System.Drawing.Point(3, 195);
        this._dateTimePickerAlarmTime.Name = "_dateTimePickerAlarmTime";
        this._dateTimePickerAlarmTime.ShowUpDown = true;
        this._dateTimePickerAlarmTime.Size = new System.Drawing.Size(120, 40);
        this._dateTimePickerAlarmTime.TabIndex = 1;
        this._dateTimePickerAlarmTime.Value = new System.DateTime(2010, 1, 1, 1, 1, 1, 1);
        // 
        // pictureBox
        // 
        this.pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.pictureBox.Location = new System.Drawing.Point(3, 3);
        this.pictureBox.Name = "pictureBox";
        this.pictureBox.Size = new System.Drawing.Size(234, 229);
        this.pictureBox.Visible = false;
        // 
        // _sleepChecker
        // 
        this._sleepChecker.Enabled = true;
        this._sleepChecker.Interval = 300000;
        this._sleepChecker.Tick += new System.EventHandler(this._sleepChecker_Tick);
        // 
        // _powerOffResetter
        // 
        this._powerOffResetter.Enabled = true;
        this._powerOffResetter.Interval = 5000;
        this._powerOffResetter.Tick += new System.EventHandler(this._powerOffResetter_Tick);
        // 
        // _trackBarAlarmVolume
        // 
        this._trackBarAlarmVolume.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right)));
        this._trackBarAlarmVolume.LargeChange = 100;
        this._trackBarAlarmVolume.Location = new System.Drawing.Point(129, 213);
        this._trackBarAlarmVolume.Name = "_trackBarAlarmVolume";
        this._trackBarAlarmVolume.Size = new System.Drawing.Size(108, 22);
        this._trackBarAlarmVolume.SmallChange = 10;
        this._trackBarAlarmVolume.TabIndex = 2;
        this._trackBarAlarmVolume.ValueChanged += new System.EventHandler(this._trackBarAlarmVolume_ValueChanged);
        // 
        // labelAlarmVolume
        // 
        this.labelAlarmVolume.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.labelAlarmVolume.Location = new System.Drawing.Point(130, 195);
        this.labelAlarmVolume.Name = "labelAlarmVolume";
        this.labelAlarmVolume.Size = new System.Drawing.Size(107, 18);
        this.labelAlarmVolume.Text = "Volume";
        // 
        // _buttonAlarmStartStop
        // 
        this._buttonAlarmStartStop.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right)));
        this._buttonAlarmStartStop.Location = new System.Drawing.Point(3, 164);
        this._buttonAlarmStartStop.Name = "_buttonAlarmStartStop";
        this._buttonAlarmStartStop.Size = new System.Drawing.Size(234, 27);
        this._buttonAlarmStartStop.TabIndex = 0;
        this._buttonAlarmStartStop.Text = "Start";
        this._buttonAlarmStartStop.Click += new System.EventHandler(this._buttonAlarmStartStop_Click);
        // 
        // MainForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.AutoScroll = true;
        this.ClientSize = new System.Drawing.Size(240, 268);
        this.Controls.Add(this._trackBarAlarmVolume);
        this.Controls.Add(this.labelAlarmVolume);
        this.Controls.Add(this.labelStatus);
        this.Controls.Add(this._dateTimePickerAlarmTime);
        this.Controls.Add(this._buttonGraphStarStop);
        this.Controls.Add(this._buttonAlarmStartStop);
        this.Controls.Add(this.pictureBox);
        this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
        this.Menu = this.mainMenu1;
        this.Name = "MainForm";
        this.Text = "Sleep Sense 1.0";
        this.ResumeLayout(false);

    }
    #region display handling
    private void StartMotionSound() {
        // The flag keeps a loop that is already playing from being restarted on each 150 ms tick.
        if(!isMotionSoundLooping) {
            DetectorPlayer.PlayLooping();
            isMotionSoundLooping = true;
        }
    }
    private void StopMotionSound() {
        // Plays the deactivator sound once per stop, and only if the loop had been started.
        if(isMotionSoundLooping) {
            DeactivatorPlayer.Play();
            isMotionSoundLooping = false;
        }
    }
    private void PressPowerButton() {
        PowerApi.PowerPolicyNotify(PowerApi.PowerPolicyNotification.SuspendKeyPressed, 0);
        // Resets the ramp so the next alarm starts quiet again.
        this._currentAlarmVolume = 0;
    }

    private void StopAlarm() {
        AlarmPlayer.Stop();
        this.blinker.Enabled = false;
        this.AlarmGiven = DateTime.Now;
        // Puts the system volume back to the track bar value, which blinker_Tick had raised step
        // by step.
        OpenNETCF.Media.SystemSound.SetVolume(GetVolume());
    }

    private int GetVolume() {
        return _trackBarAlarmVolume.Value;
    }

    private void SetVolume(int value) {
        _trackBarAlarmVolume.Value = value;
    }

    private string GetAlarmButtonText() {
        return this._buttonAlarmStartStop.Text;
    }
    private void SetAlarmButtonText(string value) {
        this._buttonAlarmStartStop.Text = value;
        string fileName = string.Empty;
        // The image resource follows the text and screen: "Start" loads the red_ or blue_
        // button1.bmp, and any other text loads black_ or the unprefixed name.
        if(this._buttonAlarmStartStop.Text == "Start") {
            if(PowerApi.IsSmallScreen)
                fileName = "red_";
            else
                fileName = "blue_";
        } else {
            if(PowerApi.IsSmallScreen)
                fileName = "black_";
            else
                fileName = "";
        }
        this._buttonAlarmStartStop.Image = new Bitmap(_assembly.GetManifestResourceStream("SleepSense.res." + fileName + "button1.bmp"));
    }
    private string GetViewButton()
    {
        return this._buttonGraphStarStop.Text;
    }
    private void SetViewButton(string value)
    {
        this._buttonGraphStarStop.Text = value;
        string fileName = string.Empty;
        if(this._buttonGraphStarStop.Text == "Graph") {
            if(PowerApi.IsSmallScreen)
                fileName = "red_";
            else
                fileName = "blue_";
        } else {
            if(PowerApi.IsSmallScreen)
                fileName = "black_";
            else
                fileName = "";
        }
        this._buttonGraphStarStop.Image = new Bitmap(_assembly.GetManifestResourceStream("SleepSense.res." + fileName + "button3.bmp"));
        // Invalidates the button so its new image gets painted.
        this._buttonGraphStarStop.Invalidate();
    }
    #endregion
    protected override void OnLoad(EventArgs e) {
        base.OnLoad(e);

        SetAlarmButtonText("Start");
        SetViewButton("Graph");

        // Unattended mode and the D0 requirements on BKL and AHBL are held for the life of the
        // form; OnClosing releases all three.
        PowerApi.PowerPolicyNotify(PowerApi.PowerPolicyNotification.UnattendedMode, -1);
        _hBL = PowerApi.SetPowerRequirement("BKL", PowerApi.DevicePowerState.D0, 1, IntPtr.Zero, 0);
        _hAHBL = PowerApi.SetPowerRequirement("AHBL", PowerApi.DevicePowerState.D0, 1, IntPtr.Zero, 0);

        //デフォルトアラームを８時に設定
        SetAlarmTime(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 8, 0, 0));
        this._trackBarAlarmVolume.Maximum = 65535;
        this._trackBarAlarmVolume.Minimum = 0;
        // With the range 0 to 65535, LargeChange and the tick spacing are 65535 / 6 = 10922,
        // giving six steps across the bar.
        this._trackBarAlarmVolume.LargeChange = (this._trackBarAlarmVolume.Maximum - this._trackBarAlarmVolume.Minimum) / 6;
        this._trackBarAlarmVolume.SmallChange = 0;
        this._trackBarAlarmVolume.TickFrequency = this._trackBarAlarmVolume.LargeChange;
        // Starts the bar at the current system volume; setting Value raises ValueChanged whenever
        // it changes, so this can beep once at load.
        SetVolume((ushort)OpenNETCF.Media.SystemSound.GetVolume());

        this.blinker.Interval = 30000;
        this.blinker.Tick += new System.EventHandler(this.blinker_Tick);
        pictureBox.Width = this.Width;
        pictureBox.Top = 0;
        pictureBox.Left = 0;
        // Leaves room below the graph for about 2.3 button heights; a 27-pixel button takes 62
        // pixels off the working-area height.
        pictureBox.Height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - (int)(this._buttonGraphStarStop.Height * 2.3);

        sleepLog = new SleepLog();
        orientationSource = OrientationSourceFactory.CreateOrientationSource();
        if(orientationSource == null) {
            // Ticker and OnClosing expect a source, so the default one fills in when the factory
            // returns null.
            orientationSource = new DefaultOrientationSource();
        }
        UpdateStatus();
    }
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
        base.OnClosing(e);
        // Players are stopped only when the alarm or the motion loop is running.
        if(blinker.Enabled || isMotionSoundLooping) {
            StopAlarm();
            DetectorPlayer.Stop();
            DeactivatorPlayer.Stop();
        }
        if(orientationSource != null) {
            orientationSource.Dispose();
            orientationSource = null;
        }
        // Restores the track bar volume in case a ramp left the system volume elsewhere.
        OpenNETCF.Media.SystemSound.SetVolume(GetVolume());
        PowerApi.ReleasePowerRequirement(_hBL);
        PowerApi.ReleasePowerRequirement(_hAHBL);
        PowerApi.PowerPolicyNotify(PowerApi.PowerPolicyNotification.UnattendedMode, 0);
    }
    private SleepLine GetCurrentSleepLine() {
        // Lines are keyed by the minute, so the first tick of each minute adds a new line at zero
        // and later ticks in that minute reuse it.
        DateTime current = CurrentMinute;
        SleepLine sleepLine = sleepLog.GetLine(current);
        if(sleepLine == null) {
            sleepLog.Add(current, 0);
            sleepLine = sleepLog.GetLastLine();
        }
        return sleepLine;
    }
    private static DateTime CurrentMinute {
        get {
            // Drops seconds and below, so 23:41:37 maps to 23:41:00.
            DateTime now = DateTime.Now;
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
        }
    }
    private void menuItemSettingsQuit_Click(object sender, EventArgs e) {
        Close();
    }

    private void menuItemGraph_Click(object sender, EventArgs e) {
        _buttonGraphStarStop_Click(sender, e);
    }

    private void BlinkTrun(int millisecond) {
        // Blocks the UI thread for twice millisecond while LED number 1 is switched on and off;
        // any failure, such as a missing LED, is ignored.
        try {
            OpenNETCF.WindowsCE.Notification.Led led = new OpenNETCF.WindowsCE.Notification.Led();
            led.SetLedStatus(1, OpenNETCF.WindowsCE.Notification.Led.LedState.On);
            System.Threading.Thread.Sleep(millisecond);
            led.SetLedStatus(1, OpenNETCF.WindowsCE.Notification.Led.LedState.Off);
            System.Threading.Thread.Sleep(millisecond);
        } catch {
        }
    }

    private void _buttonAlarmStartStop_Click(object sender, EventArgs e) {
        if(GetAlarmButtonText() == "Start") {
            this.isRecordTaking = true;
            SetAlarmButtonText(StringResources.ReadResourceString(-156588389));
        } else {
            this.isRecordTaking = false;
            StopMotionSound();
            // Stopping clears the log, so the next start records from empty.
            sleepLog.Clear();
            SetAlarmButtonText("Start");
        }
        UpdateStatus();
    }

    private void UpdateStatus() {
        this._dateTimePickerAlarmTime.Enabled = !this.isRecordTaking;
        this._buttonGraphStarStop.Enabled = !this.isRecordTaking;
        StringBuilder status;
        TimeSpan sleptTime;
        // The detailed status is built only after Asleep has been set; otherwise the designer's
        // text is restored.
        if(Asleep > DateTime.MinValue) {
            status = new StringBuilder();
            if(sleepLog.Count > 0) {
                status.Append(StringResources.ReadResourceString(-156588171));
                status.Append(sleepLog[0].DateTime.ToString("HH:mm"));
                status.Append(StringResources.ReadResourceString(-156588182));
            }
            if(Asleep > DateTime.MinValue) {
                status.Append(StringResources.ReadResourceString(-156588205));
                status.Append(Asleep.ToString("HH:mm"));
                status.Append(StringResources.ReadResourceString(-156588182));
            }
            status.Append(StringResources.ReadResourceString(-156588216));
            status.Append(GetAlarmTime().ToString("HH:mm"));
            status.Append(StringResources.ReadResourceString(-156588182));
            if(AlarmGiven > DateTime.MinValue) {
                status.Append(StringResources.ReadResourceString(-156588225));
                status.Append(AlarmGiven.ToString("HH:mm"));
                status.Append(StringResources.ReadResourceString(-156588182));
            }
            if(Asleep > DateTime.MinValue && AlarmGiven > DateTime.MinValue) {
                status.Append(StringResources.ReadResourceString(-156588272));
                // Onset to alarm; the whole hours use the hours format and Minutes the remainder
                // within the hour.
                sleptTime = AlarmGiven.Subtract(Asleep);
                // For Asleep at 23:40 and AlarmGiven at 07:15 the next day, sleptTime is 7:35, so
                // (int)TotalHours is 7 and Minutes is 35.
                status.Append(((int)sleptTime.TotalHours).ToString(StringResources.ReadResourceString(-156588283)));
                status.Append(StringResources.ReadResourceString(-156588275));
                status.Append(sleptTime.Minutes.ToString(StringResources.ReadResourceString(-156588042)));
                status.Append(StringResources.ReadResourceString(-156588033));
                status.Append(StringResources.ReadResourceString(-156588182));
            }
            this.labelStatus.Text = status.ToString();
            return;
        }
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (MainForm));
        this.labelStatus.Text = resources.GetString("labelStatus.Text");
    }

    private void _buttonGraphStarStop_Click(object sender, EventArgs e) {
        if(GetViewButton() == "Graph") {
            this.isGraphDisplaied = true;
            SetViewButton("Hide Graph");
            this.menuItemGraph.Text = "Hide Graph";
            // The previous graph image is disposed before a new one is rendered.
            if(pictureBox.Image != null) pictureBox.Image.Dispose();
            pictureBox.Image = GetGraphBitmap();
            // Showing the graph also sends the suspend-key notification and resets the alarm ramp.
            PressPowerButton();
        } else {
            this.isGraphDisplaied = false;
            SetViewButton("Graph");
            this.menuItemGraph.Text = "Graph";
            // Hiding the graph is what stops a ringing alarm.
            StopAlarm();
        }
        this.labelStatus.Visible = !this.isGraphDisplaied;
        this._buttonAlarmStartStop.Visible = !this.isGraphDisplaied;
        this._dateTimePickerAlarmTime.Visible = !this.isGraphDisplaied;
        this.labelAlarmVolume.Visible = !this.isGraphDisplaied;
        this._trackBarAlarmVolume.Visible = !this.isGraphDisplaied;
        this.pictureBox.Visible = this.isGraphDisplaied;
        UpdateStatus();
    }

    private Image GetGraphBitmap() {
        Bitmap bitmap;
        Graphics graph;
        Rectangle cRect = this.pictureBox.ClientRectangle;
        bitmap = new Bitmap(cRect.Width, pictureBox.ClientRectangle.Height);
        graph = Graphics.FromImage(bitmap);
        try {
            // Draws from SafeClone's result rather than the live log; the caller owns the returned
            // bitmap.
            GraphPainter.Draw(graph, pictureBox.ClientRectangle, sleepLog.SafeClone());
        } finally {
            if(graph != null) graph.Dispose();
        }
        return bitmap;
    }

    private void menuItemSettingsSaveLog_Click(object sender, EventArgs e) {
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.Filter = "CSV File(*.csv)|*.csv|All File(*.*)|*.*";
        saveFileDialog.FileName = "sense-" + System.DateTime.Now.ToString("yyMMdd-HHmm");
        if(saveFileDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(saveFileDialog.FileName)) {
            // Overwrites any existing file, since the second argument is false.
            using( StreamWriter sw = new StreamWriter(saveFileDialog.FileName, false) ) {
                sw.Write(sleepLog.GetHistoryInCSV());
                sw.Close();
            }
            MessageBox.Show("File saved to" + saveFileDialog.FileName, "Save Log");
        }
    }

    private void menuItemSettingsSaveGraph_Click(object sender, EventArgs e) {
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.Filter = "PNG File(*.png)|*.png|All File(*.*)|*.*";
        saveFileDialog.FileName = "sense-graph-" + System.DateTime.Now.ToString("yyMMdd-HHmm");
        if(saveFileDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(saveFileDialog.FileName)) {
            // The file is written as PNG, the format the dialog offers.
            GetGraphBitmap().Save(saveFileDialog.FileName, System.Drawing.Imaging.ImageFormat.Png);
            MessageBox.Show("File saved to" + saveFileDialog.FileName, "Save Graph");
        }
    }
    private DateTime GetAlarmTime() {
        DateTime now = DateTime.Now;
        // Takes today's date with the picker's time, so once that time has passed the result lies
        // earlier today.
        return new DateTime(now.Year, now.Month, now.Day, this._dateTimePickerAlarmTime.Value.Hour, this._dateTimePickerAlarmTime.Value.Minute, this._dateTimePickerAlarmTime.Value.Second);
    }
    private void SetAlarmTime(DateTime value) {
        this._dateTimePickerAlarmTime.Value = value;
    }

    private void Ticker_Tick(object sender,EventArgs e) {
        if(!this.isGraphDisplaied && !isRecordTaking) return;
        //加速度を採る
        Vector3 acceleration = orientationSource.GetAcceleration();
        // Adds 11 to each of x and y, so x 0.1 and y -0.2 give a sample of 21.9.
        float sample = (float)acceleration.GetX() + 11f + (float)acceleration.GetY() + 11f;
        movingAverageToSeeIfOnBody.Add(sample);
        //記録をログにする
        SleepLine sleepLine = GetCurrentSleepLine();
        // Z above 3 counts as on the body; movement is recorded only when that holds and the
        // averages differ by more than 0.2.
        bool isOnBody = (acceleration.GetZ() > 3d);
        bool isLargeDifference = System.Math.Abs(movingAverageToSeeIfOnBody.GetAverage() - movingAverageForChange.GetAverage()) > 0.2;
        if(isOnBody && isLargeDifference) {
            if(isRecordTaking) StartMotionSound();
            // Each moving tick adds the 150 ms interval to the minute's Second.
            sleepLine.Second += this.ticker.Interval;
            movingAverageForChange.Add(sample);
        } else if(!isOnBody) {
            if(isRecordTaking) StopMotionSound();
        } else {
            if(isRecordTaking) StopMotionSound();
        }

        // Caps the minute at 5000 ms, reached after 34 moving ticks (34 * 150 = 5100);
        // _sleepChecker treats 5000 as this limit.
        if(sleepLine.Second > 5000) sleepLine.Second = 5000;
        movingAverageForChange.Add(sample);
    }
    private void _powerOffResetter_Tick(object sender, EventArgs e) {
        // Fires only while the graph is shown and no alarm is already running, when the hour and
        // minute both equal the alarm time.
        if(isGraphDisplaied && !this.blinker.Enabled) {
            DateTime now = DateTime.Now;
            DateTime alarmTime = GetAlarmTime();
            if(alarmTime.Hour == now.Hour) {
                if(alarmTime.Minute == now.Minute) {
                    this.blinker.Enabled = true;
                    // Called directly because the blinker's first tick would otherwise come 30
                    // seconds later.
                    blinker_Tick(sender, e);
                }
            }
        }
        // Resets the idle timer every five seconds, whatever the state, so the device does not go
        // idle.
        PowerApi.SystemIdleTimerReset();
    }
    private void _sleepChecker_Tick(object sender, EventArgs e) {
        if(isGraphDisplaied && TimeWindow.IsWithinWindow(GetAlarmTime(), DateTime.Now) && !this.blinker.Enabled) {
            // All checks read one snapshot of the log, so they agree with each other.
            SleepLog snapshot = sleepLog.SafeClone();
            this.Asleep = snapshot.GetFirstLine().DateTime;
            // Searches for a candidate line between 100 minutes and 1 minute before the window
            // start, with 5000 as the limit.
            SleepLine lightSleepCandidate = snapshot.GetLightSleepCandidate(5000, TimeWindow.GetWindowStart(GetAlarmTime()).AddMinutes(-100), TimeWindow.GetWindowStart(GetAlarmTime()).AddMinutes(-1));
            // Wakes when the latest minute moved at least as much as the candidate, its SleepDepth
            // is above the average, and it is under the 5000 ms cap.
            if(lightSleepCandidate != null && snapshot.GetLastLine().Second >= lightSleepCandidate.Second 
                 && snapshot.GetLastLine().SleepDepth() > snapshot.GetAverageSleepDepth() 
                 && snapshot.GetLastLine().Second < 5000
            ) {
                this.blinker.Enabled = true;
                blinker_Tick(sender, e);
            }
        }
        // The graph is redrawn every five minutes whether or not the alarm fired; the old one is
        // disposed.
        if(pictureBox.Image != null) pictureBox.Image.Dispose();
        pictureBox.Image = GetGraphBitmap();
    }
    private void blinker_Tick(object sender, EventArgs e) {
        // Calls SetSystemPowerState before blinking, then flashes the LED twice short and once
        // long, blocking for 1.4 seconds in all.
        PowerApi.SetSystemPowerState(null, 65536, 4096);
        BlinkTrun(100);
        BlinkTrun(100);
        BlinkTrun(500);
        // With the bar at 64000, the volume goes 8000, 16000 and so on up to 64000 on the eighth
        // tick, then 72000 on the ninth. On the tenth it drops back to 8000, because 72000 exceeds
        // the bar.
        if(_currentAlarmVolume == 0 || _currentAlarmVolume > GetVolume())
            _currentAlarmVolume = GetVolume() / 8;
        else
            _currentAlarmVolume += GetVolume() / 8;
        OpenNETCF.Media.SystemSound.SetVolume(_currentAlarmVolume);
        AlarmPlayer.Play();
    }
    private void _trackBarAlarmVolume_ValueChanged(object sender, EventArgs e) {
        // Applies the new volume at once and beeps so the level can be heard.
        OpenNETCF.Media.SystemSound.SetVolume(GetVolume());
        OpenNETCF.Media.SystemSounds.Beep.Play();
    }
}
