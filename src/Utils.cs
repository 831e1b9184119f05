/*
 * In-place Fisher–Yates shuffles that return the same list for chaining. One draws from Unity's
 * global random state, the other from a supplied System.Random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
	public static List<T> Shuffle<T>(this List<T> list)
	{
		// Both random calls exclude the upper bound, so element i swaps with itself or a later
		// one. The last element needs no pass, and lists of zero or one items are left unchanged.
		for (int i = 0; i < list.Count - 1; i++)
		{
			int randomIndex = UnityEngine.Random.Range(i, list.Count);
			T temp = list[i];
			list[i] = list[randomIndex];
			list[randomIndex] = temp;
		}
		return list;
	}
	public static List<T> Shuffle<T>(this List<T> list, System.Random rng)
	{
		for (int i = 0; i < list.Count - 1; i++)
		{
			int randomIndex = rng.Next(i, list.Count);
			T temp = list[i];
			list[i] = list[randomIndex];
			list[randomIndex] = temp;
		}
		return list;
	}
}
