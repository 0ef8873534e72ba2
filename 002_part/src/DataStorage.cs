using System;
using UnityEngine;
using System.Globalization;

public abstract class DataStorage
{
	private static readonly Type DataTypeOf = typeof(DataTypes);
	
	/// <summary>
	/// Determines whether a list like "5,11,7,16,38,2" contains a value
	/// </summary>
	/// <returns>
	/// <c>true</c> if the list contains the value; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='list'>
	/// Comma separated list.
	/// </param>
	/// <param name='val'>
	/// Value.
	/// </param>
	private static bool CommaListHasInt(string list, int val)
	{
		// An empty list contains nothing; empty entries are skipped, and a non-number throws a
		// format exception.
		if (list.Length > 0)
		{
			string[] listArray = list.Split(',');
			foreach (string value in listArray)
			{
				if ((value.Length > 0) && (int.Parse(value,CultureInfo.InvariantCulture) == val))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Adds a value to a list like "5,11,7,16,38,2"
	/// </summary>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='val'>
	/// Value.
	/// </param>
	public static void AddCommaListValue(DataTypes type, int val)
	{
		// Gameplay test for level completed
		if (type == DataTypes.LevelCompleted)
		{
			// In that test mode, completions go into a separate LevelCompletedTap list;
			// HasCommaListValue must map the same way.
			if (GameplayTests.tapModeListen && GameplayTests.msucTap)
			{
				type = DataTypes.LevelCompletedTap;
			}
		}
		
		if (!PlayerPrefs.HasKey(Enum.GetName(DataTypeOf,type)))
		{
			// The first value starts a list with no leading comma.
			PlayerPrefs.SetString(Enum.GetName(DataTypeOf,type), string.Empty + val);
		}
		else
		{
			string valList = PlayerPrefs.GetString(Enum.GetName(DataTypeOf,type));
			if (!CommaListHasInt(valList,val))
			{
				// Duplicates are never appended, so each value appears at most once.
				valList = valList + "," + val;
				PlayerPrefs.SetString(Enum.GetName(DataTypeOf,type), valList);
			}
		}
	}
	
	/// <summary>
	/// Removes a value from a list like "5,11,7,16,38,2"
	/// </summary>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='val'>
	/// Value.
	/// </param>
	public static void RemoveCommaListValue(DataTypes type, int val)
	{
		if (type == DataTypes.LevelCompleted && GameplayTests.tapModeListen && GameplayTests.msucTap)
		{
			type = DataTypes.LevelCompletedTap;
		}
		
		if (PlayerPrefs.HasKey(Enum.GetName(DataTypeOf,type)))
		{
			// Entries are matched as text, so "07" would not match 7; removing the last entry
			// leaves an empty string stored.
			string tmpVal = val.ToString();
			string valList = PlayerPrefs.GetString(Enum.GetName(DataTypeOf,type));
			
			string[] listArray = valList.Split(',');
			string newList = string.Empty;
			
			foreach (string value in listArray)
			{
				if (value != tmpVal)
				{
					if (newList != string.Empty)
					{
						newList = newList + "," + value;
					}
					else
					{
						newList = value;
					}
				}
			}
			
			PlayerPrefs.SetString(Enum.GetName(DataTypeOf,type), newList);
		}
	}
	
	/// <summary>
	/// Determines wether a given key is part of a comma sepearated list like "5,11,7,16,38,2"
	/// </summary>
	/// <returns>
	/// <c>true</c> if contains value; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='level'>
	/// Level.
	/// </param>
	public static bool HasCommaListValue(DataTypes type, int level)
	{
		if (type == DataTypes.LevelCompleted)
		{
			if (GameplayTests.tapModeListen && GameplayTests.msucTap)
			{
				type = DataTypes.LevelCompletedTap;
			}
		}
		
		if (!PlayerPrefs.HasKey(Enum.GetName(DataTypeOf,type)))
		{
			return false;
		}
		
		string valList = PlayerPrefs.GetString(Enum.GetName(DataTypeOf,type));
		return CommaListHasInt(valList, level);
	}
	
	// Adds or replaces a value in PlayerPrefs
	// We delete the key due to Unity's bug of not updating PlayerPref saved data
	public static void AddInt(string key, int value)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.SetInt(key, value);
		}
		else
		{
			// Deleting before setting makes sure the new value replaces the old one.
			PlayerPrefs.DeleteKey(key);
			PlayerPrefs.SetInt(key, value);
		}
	}
	
	public static int GetInt(string key)
	{
		// Missing keys read as zero.
		return PlayerPrefs.GetInt(key,0);
	}
}
