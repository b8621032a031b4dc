using System;
using System.Collections;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// A run section template. The generator picks sections by plane, player level, theme,
	/// difficulty and frequency (a weight), and keeps reuseDistance units between two uses of
	/// the same section.
	/// </summary>
	public class DataSection : MonoBehaviour
	{
		public RunnerPlane plane;
		public bool terminalSection;
		public int playerLevel;
		public bool alwaysUsed;
		public int frequency = 1;
		/// <summary>Themes this section appears in, separated by commas or spaces; empty = all.</summary>
		public string themes = string.Empty;
		public float reuseDistance;
		public float difficultyLow;
		public float difficultyHigh;

		private float lastUsedX;
		private float diffMin;
		private float diffMax;

		/// <summary>
		/// True when themes lists theme (any case), or when either is empty.
		/// </summary>
		public static bool ValidWithTheme(string theme, string themes)
		{
			if (string.IsNullOrEmpty(theme) || string.IsNullOrEmpty(themes))
			{
				return true;
			}
			foreach (string t in themes.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (string.Equals(t, theme, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		public bool ValidWithTheme(string theme)
		{
			return ValidWithTheme(theme, themes);
		}

		public void InitUsed()
		{
			lastUsedX = float.MinValue;
		}

		public void AddLastUsedDistance(float d)
		{
			lastUsedX -= d;
		}

		public bool CanUse(float x)
		{
			return x - lastUsedX >= reuseDistance;
		}

		public void SetUsed(float x)
		{
			lastUsedX = x;
		}

		public void ComputeMinMax()
		{
			diffMin = Mathf.Min(difficultyLow, difficultyHigh);
			diffMax = Mathf.Max(difficultyLow, difficultyHigh);
		}

		public float GetDiffMin()
		{
			return diffMin;
		}

		public float GetDiffMax()
		{
			return diffMax;
		}

		/// <summary>
		/// Runs on a placed copy of the section; a copy is whole once placed, so there is nothing
		/// more to switch on.
		/// </summary>
		public IEnumerator ActivateCoroutine(float diffMin, float diffMax, bool anyDiff)
		{
			yield break;
		}
	}
}
