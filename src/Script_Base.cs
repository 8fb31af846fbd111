/*
 * Shared helpers for the scripts that inherit from this class: the extra side margin on wide
 * screens, cleanup of label names into readable text, XML loading from Resources, and angle
 * normalization.
 */
using System.Xml;
using System.Text.RegularExpressions;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class Script_Base : MonoBehaviour
{
	/// <summary>
	/// Returns 0 up to a width/height ratio of 1.78, and above that returns (ratio − 1.7777777) ×
	/// 768 / 2. Example: 2340x1080 is 2.1667, minus 1.7778 is 0.3889, and times 768 halved is about
	/// 149.3.
	/// </summary>
	public float CheckScreenRatio()
	{
		float CurrentScreenRatio = (float)Screen.width / Screen.height;

		float DeltaX = 0f;

		if (CurrentScreenRatio > 1.78f)
		{
			float ScreenRatioDelta = CurrentScreenRatio - 1.7777777f;
			DeltaX = (768 * ScreenRatioDelta) / 2;
		}

		return DeltaX;
	}

	public string FormatString(string InputString, bool RemoveWords, bool RemoveNumbers, bool FormatCamelCase)
	{
		// Replacements are case-sensitive and remove substrings anywhere, not only whole words,
		// and underscores go first. Example: "Label_Frontal2" becomes "LabelFrontal2", then
		// "Frontal2", then "Frontal" once digits are removed.
		if (RemoveWords)
		{
			InputString = InputString.Replace("_", string.Empty);
			InputString = InputString.Replace("Label", string.Empty);
			InputString = InputString.Replace("Details", string.Empty);
			InputString = InputString.Replace("SkullBase", string.Empty);
			InputString = InputString.Replace("BIS", string.Empty);
			InputString = InputString.Replace("Left", string.Empty);
			InputString = InputString.Replace("Right", string.Empty);
		}

		if (RemoveNumbers)
		{
			InputString = InputString.Replace("0", string.Empty);
			InputString = InputString.Replace("1", string.Empty);
			InputString = InputString.Replace("2", string.Empty);
			InputString = InputString.Replace("3", string.Empty);
			InputString = InputString.Replace("4", string.Empty);
			InputString = InputString.Replace("5", string.Empty);
			InputString = InputString.Replace("6", string.Empty);
			InputString = InputString.Replace("7", string.Empty);
			InputString = InputString.Replace("8", string.Empty);
			InputString = InputString.Replace("9", string.Empty);
		}

		// Adds a space before each inner capital that is followed by a lowercase letter, before a
		// run of capitals or digits that ends the string or precedes such a word, and before digit
		// runs. The start is never split, so "FrontalBone" becomes "Frontal Bone".
		if (FormatCamelCase)
			InputString = Regex.Replace(InputString, @"(?<a>(?<!^)((?:[A-Z][a-z])|(?:(?<!^[A-Z]+)[A-Z0-9]+(?:(?=[A-Z][a-z])|$))|(?:[0-9]+)))", " ${a}");

		return InputString;
	}

	public XmlDocument LoadXMLFile(string XMLFilePath)
	{
		XmlDocument xmlDoc = new XmlDocument();

		// The path is relative to a Resources folder and has no extension. If nothing loads, or
		// the asset is not a TextAsset, the cast gives null and reading .text throws.
		TextAsset textAsset = Resources.Load(XMLFilePath) as TextAsset;

		xmlDoc.LoadXml(textAsset.text);

		return xmlDoc;
	}

	public float ConvertAngle(float InputAngle)
	{
		// Maps 0..360 to -180..180, so 350 becomes -10 while 180 stays 180. The result is then
		// rounded to a whole degree.
		InputAngle = (InputAngle > 180) ? InputAngle - 360 : InputAngle;
		return Mathf.Round(InputAngle);
	}
}
