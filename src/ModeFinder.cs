/*
 * Finds the most frequent values in an integer array and returns them as strings in an ArrayList.
 */
using System;
using System.Collections;

public sealed class ModeFinder
{
	public ModeFinder()
	{
	}

	/// <summary>
	/// Sorts a copy of the input, records each distinct value with its run length, then sorts the
	/// run lengths to find the largest. For {3, 1, 3, 2, 1} the runs are 1:2, 2:1 and 3:2, so the
	/// result is "1", "3" in ascending order. When no value repeats, a single resource message is
	/// returned instead. values must hold at least one element.
	/// </summary>
	public static ArrayList FindModes(int[] values)
	{
		ArrayList arrayList = new ArrayList();
		int[] array = new int[values.Length];
		int[,] array2 = new int[values.Length, 2];
		Array.Copy(values, array, values.Length);
		Array.Sort<int>(array);
		int num = array[0];
		int num2 = 0;
		int i = 0;
		while (i < array.Length)
		{
			array2[num2, 0] = num;
			while (num.Equals(array[i]))
			{
				array2[num2, 1]++;
				if (++i > array.Length - 1)
				{
					break;
				}
			}
			if (i < array.Length)
			{
				num = array[i];
				num2++;
			}
		}
		Array.Clear(array, 0, array.Length);
		for (i = 0; i < array.Length; i++)
		{
			array[i] = array2[i, 1];
		}

		Array.Sort<int>(array);
		switch (array[num2 = (array.Length - 1)])
		{
		case 0:
			arrayList.Add(StringResources.ReadResourceString(-156589245));
			break;
		case 1:
			arrayList.Add(StringResources.ReadResourceString(-156589245));
			break;
		default:
			for (i = 0; i < array2.Length / array2.Rank; i++)
			{
				if (array2[i, 1].Equals(array[num2]))
				{
					arrayList.Add(array2[i, 0].ToString());
				}
			}
			break;
		}
		return arrayList;
	}
}
