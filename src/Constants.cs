/*
 * Holds each level's L2D and seen flags, plus the game's shared values: four row and column pairs,
 * level and guess counts, fade timings, the default resolution and the achievement count.
 */
using UnityEngine;

[System.Serializable]
public class L2DAttribute
{
	public bool isL2D;
	/// <summary>
	/// Starts true; SetCg clears it when the level's CG is opened.
	/// </summary>
	private bool isNew = true;

	public bool IsNew
	{
		get {
			return isNew;
		}
		set {
			isNew = value;
		}
	}
}

[System.Serializable]
public static class Constants
{
	public static int CurrentLevel;
	public static bool isReal;

	public static readonly int MaxRowsA = 4;
	public static readonly int MaxColumnsA = 4;
	public static readonly int MaxRowsB = 5;
	public static readonly int MaxColumnsB = 4;
	public static readonly int MaxRowsC = 7;
	public static readonly int MaxColumnsC = 5;
	public static readonly int MaxRowsD = 10;
	public static readonly int MaxColumnsD = 8;

	public static readonly int LevelNumber = 12;
	public static readonly int GuessNumber = 3;

	public static float FadeSpeed = 2f;
	public static float BgmFadeTime = 0.7f;

	public static int defaultResolutionX = 1280;
	public static int defaultResolutionY = 720;

	public static int AchievementNumber = 98;
}
