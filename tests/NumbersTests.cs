using System;
using System.Collections;
using System.Linq;
using Xunit;

/// <summary>
/// The string table, Fixed16 and FixedPoint parsing, ModeFinder, TimeWindow and Vector3.
/// </summary>
public class NumbersTests
{
	// Every token the program reads from the embedded string table.
	static readonly int[] Tokens =
	{
		-156588389, -156588171, -156588182, -156588205, -156588216, -156588225, -156588272, -156588283,
		-156588275, -156588042, -156588033, -156590043, -156589133, -156590063, -156590067, -156589874,
		-156589872, -156589907, -156589928, -156589712, -156589741, -156589733, -156589114, -156589195,
		-156589187, -156589245, -156589234, -156589272, -156589304, -156589082,
	};

	[Fact]
	public void EveryTokenReadsAString()
	{
		foreach (int token in Tokens)
		{
			string text = StringResources.ReadResourceString(token);
			Assert.False(string.IsNullOrEmpty(text), token.ToString());
			Assert.Same(text, StringResources.ReadResourceString(token));
		}
	}

	[Fact]
	public void FormatsFromTheTableFormatTheirValues()
	{
		// The status line's hours and two-digit minutes, and Vector3's three places.
		Assert.Equal("7", (7).ToString(StringResources.ReadResourceString(-156588283)));
		Assert.Equal("05", (5).ToString(StringResources.ReadResourceString(-156588042)));
		string text = new Vector3(1.5, -2, 0.25).ToString();
		int x = text.IndexOf((1.5).ToString()), y = text.IndexOf((-2.0).ToString()), z = text.IndexOf((0.25).ToString());
		Assert.True(x >= 0 && y > x && z > y, text);
	}

	// Fewer than four fraction digits are padded; 65536 is 1.0.
	[Theory]
	[InlineData("1.5", 98304)]
	[InlineData("-0.25", -16384)]
	[InlineData("3", 196608)]
	[InlineData("2.5E-1", 16384)]
	public void Fixed16ParsesTo1616(string text, int raw)
	{
		Assert.Equal(raw, Fixed16.Parse(text).rawValue);
	}

	// 1 << 24 is 1.0; printing gives the text back.
	[Theory]
	[InlineData("1.5", 25165824L, "1.5")]
	[InlineData("-0.5", -8388608L, "-0.5")]
	[InlineData("-1.25", -20971520L, "-1.25")]
	[InlineData("2", 33554432L, "2")]
	[InlineData("1.5E1", 251658240L, "15")]
	public void FixedPointParsesTo824AndPrints(string text, long raw, string printed)
	{
		FixedPoint value = FixedPoint.Parse(text);
		Assert.Equal(raw, value.Value);
		Assert.Equal(printed, value.ToString());
	}

	[Theory]
	[InlineData(new[] { 3, 1, 3, 5 }, "3")]
	[InlineData(new[] { 5, 2, 5, -1, 2, 7 }, "2,5")]
	public void FindModesGivesTheMostFrequentValuesInOrder(int[] values, string modes)
	{
		Assert.Equal(modes, string.Join(",", ModeFinder.FindModes(values).Cast<string>()));
	}

	[Fact]
	public void FindModesWithNoRepeatedValueGivesTheTableAnswer()
	{
		ArrayList modes = ModeFinder.FindModes(new[] { 4, 1, 2 });
		Assert.Equal(new object[] { StringResources.ReadResourceString(-156589245) }, modes.ToArray());
	}

	// The window runs from 30 minutes before the alarm to the alarm, both ends included.
	[Theory]
	[InlineData(-30 * 60, true)]
	[InlineData(0, true)]
	[InlineData(-30 * 60 - 1, false)]
	[InlineData(1, false)]
	public void TimeWindowIncludesBothEnds(int seconds, bool within)
	{
		DateTime alarm = new DateTime(2024, 1, 2, 8, 0, 0);
		Assert.Equal(within, TimeWindow.IsWithinWindow(alarm, alarm.AddSeconds(seconds)));
	}

	[Theory]
	[InlineData(2, 1, -1, DeviceOrientation.PositiveX)]
	[InlineData(-2, 1, 1, DeviceOrientation.NegativeX)]
	[InlineData(1, 2, -1, DeviceOrientation.PositiveY)]
	[InlineData(1, -2, 1, DeviceOrientation.NegativeY)]
	[InlineData(-1, 1, 2, DeviceOrientation.PositiveZ)]
	[InlineData(1, 1, -2, DeviceOrientation.NegativeZ)]
	// A tie of X with Z falls through to Z.
	[InlineData(1, 0, 1, DeviceOrientation.PositiveZ)]
	public void GetDominantDirectionPicksTheLargestAxis(double x, double y, double z, DeviceOrientation expected)
	{
		Assert.Equal(expected, new Vector3(x, y, z).GetDominantDirection());
	}
}
