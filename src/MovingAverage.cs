using System;

/// <summary>
/// The average of the last n samples added; until n have come, of those there are. Before the
/// first there is no average (NaN), and a comparison with it is false, so MainForm's first tick
/// never counts as movement.
/// </summary>
internal sealed class MovingAverage {
    readonly double[] samples;
    int next;
    int count;

    public MovingAverage(int size) {
        samples = new double[size];
    }

    public void Add(double value) {
        samples[next] = value;
        next = (next + 1) % samples.Length;
        if(count < samples.Length) count++;
    }

    public double GetAverage() {
        double sum = 0;
        for(int i = 0; i < count; i++) {
            sum += samples[i];
        }
        return sum / count;
    }
}
