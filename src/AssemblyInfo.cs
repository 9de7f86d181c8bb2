using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SleepSense.Tests")]
