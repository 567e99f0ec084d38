using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Small helpers shared by the whole game: logging, parsing of the data files, units and localized names.
/// </summary>
public static class Helpers
{
	//------------------------------------------------------------
	// Logs

	public static void DebugLog(string message)
	{
		Debug.Log(message);
	}

	// logs the message as an error when the condition does not hold (the game goes on)
	public static void AssertError(bool condition, string message)
	{
		if (!condition)
		{
			Debug.LogError(message);
		}
	}

	//------------------------------------------------------------
	// Data files

	// the data files write floats with '.' whatever the device's language
	public static float StringToFloat(string value)
	{
		return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	// "RRGGBB" or "RRGGBBAA", with or without a leading '#'
	public static Color GetColorFromHex(string hex)
	{
		hex = hex.TrimStart('#');
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte) 255;
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	public static string ReadAllText(string path)
	{
		return File.ReadAllText(path);
	}

	// the MD5 of the text's UTF-8 bytes, as 32 lowercase hex digits
	public static string Md5Sum(string text)
	{
		return Assets.Scripts.Tools.Utils.Md5Sum(text);
	}

	//------------------------------------------------------------
	// Units

	// distances are kept in kilometres; they are shown in miles where the device's region does not use the metric system
	public static float KilometersInMilesIfNecessary(float kilometers)
	{
		return RegionInfo.CurrentRegion.IsMetric ? kilometers : kilometers * 0.621371f;
	}

	//------------------------------------------------------------
	// Race

	// the cyclist nearest to the position x on the road, null when there is none
	public static Cyclist FindClosestCyclist(List<Cyclist> cyclists, float x)
	{
		Cyclist closest = null;
		float closestDistance = float.MaxValue;
		foreach (Cyclist cyclist in cyclists)
		{
			float distance = Mathf.Abs(cyclist.Position.x - x);
			if (distance < closestDistance)
			{
				closest = cyclist;
				closestDistance = distance;
			}
		}
		return closest;
	}

	//------------------------------------------------------------
	// Localized names

	public static string GetLocalizedCyclistType(CyclistType type)
	{
		return Localization.Localize("ID_" + type.ToString());
	}

	public static string GetLocalizedNationality(Nationality nationality)
	{
		return Localization.Localize(nationality.ToString().ToUpper());
	}

	// day 1 is Monday, 7 Sunday
	public static string GetLocalizedDayOfWeek(int day)
	{
		return Localization.Localize("ID_" + ((DayOfWeek) (day % 7)).ToString().ToUpper());
	}

	// month 1 is January
	public static string GetLocalizedMonth(int month)
	{
		return Localization.Localize("ID_" + CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month).ToUpper());
	}
}
