using System;

/// <summary>
/// One wall-clock minute of the night and its movement score: Second adds up the milliseconds
/// of ticks that saw movement in that minute.
/// </summary>
public sealed class SleepLine {
    public SleepLine(DateTime dateTime, int second) {
        this.DateTime = dateTime;
        this.Second = second;
    }

    public DateTime DateTime { get; private set; }

    public int Second { get; set; }

    /// <summary>
    /// The minute's score read as sleep depth the way the alarm compares it: the more movement,
    /// the higher the value and the lighter the sleep.
    /// </summary>
    public double SleepDepth() {
        return this.Second;
    }
}
