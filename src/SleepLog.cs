using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// The night's record: one SleepLine per logged minute, in the order they were added.
/// </summary>
public sealed class SleepLog {
    readonly List<SleepLine> lines = new List<SleepLine>();

    public int Count {
        get { return lines.Count; }
    }

    public SleepLine this[int index] {
        get { return lines[index]; }
    }

    public void Add(DateTime dateTime, int second) {
        lines.Add(new SleepLine(dateTime, second));
    }

    /// <summary>
    /// The line logged for exactly this minute, or null when that minute has no line yet.
    /// </summary>
    public SleepLine GetLine(DateTime dateTime) {
        // The minute asked for is nearly always the latest one, so the search runs backwards.
        for(int i = lines.Count - 1; i >= 0; i--) {
            if(lines[i].DateTime == dateTime) return lines[i];
        }
        return null;
    }

    public SleepLine GetFirstLine() {
        return lines.Count > 0 ? lines[0] : null;
    }

    public SleepLine GetLastLine() {
        return lines.Count > 0 ? lines[lines.Count - 1] : null;
    }

    public void Clear() {
        lines.Clear();
    }

    /// <summary>
    /// A copy with copies of the lines, so later ticks adding to the current minute leave it as
    /// it was.
    /// </summary>
    public SleepLog SafeClone() {
        SleepLog clone = new SleepLog();
        foreach(SleepLine line in lines) {
            clone.Add(line.DateTime, line.Second);
        }
        return clone;
    }

    /// <summary>
    /// The lightest-sleep minute from <paramref name="from"/> to <paramref name="to"/> (both
    /// included): the one with the highest score under <paramref name="cap"/>, the earliest of
    /// equals. Minutes at the cap count as awake. Null when no minute qualifies.
    /// </summary>
    public SleepLine GetLightSleepCandidate(int cap, DateTime from, DateTime to) {
        SleepLine candidate = null;
        foreach(SleepLine line in lines) {
            if(line.DateTime < from || line.DateTime > to || line.Second >= cap) continue;
            if(candidate == null || line.Second > candidate.Second) candidate = line;
        }
        return candidate;
    }

    /// <summary>
    /// The mean SleepDepth of all logged minutes; 0 for an empty log.
    /// </summary>
    public double GetAverageSleepDepth() {
        if(lines.Count == 0) return 0;
        double sum = 0;
        foreach(SleepLine line in lines) {
            sum += line.SleepDepth();
        }
        return sum / lines.Count;
    }

    /// <summary>
    /// One CSV line per logged minute: its time (HH:mm) and its score.
    /// </summary>
    public string GetHistoryInCSV() {
        StringBuilder csv = new StringBuilder();
        foreach(SleepLine line in lines) {
            csv.Append(line.DateTime.ToString("HH:mm", CultureInfo.InvariantCulture));
            csv.Append(',');
            csv.Append(line.Second.ToString(CultureInfo.InvariantCulture));
            csv.Append("\r\n");
        }
        return csv.ToString();
    }
}
