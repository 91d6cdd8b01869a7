/*
 * A ScriptableObject template for input forms, made of weighted core groups, a 2D grid of table
 * preset values and additive strings. A group's weighting is the number of subtitle/input slots it
 * should have. UpdateSets pads both lists up to that number, then copies each subtitle into its
 * input's value unless that input is sticky. CoreGroupItemCount adds up all the weightings, the
 * size InputValueDefaultValues is built with when it is passed that sum.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using Sirenix.OdinInspector;
using UnityEngine;

public class InputTemplate : SerializedScriptableObject
{
	public List<InputSetTemplate> coreGroups;
	public InputTablePresetValues[,] tablePresetValues;
	public List<string> additives;

	/// <summary>
	/// This replaces any existing grid. Every cell gets a new default preset (first enum type,
	/// empty value), so no cell is left null.
	/// </summary>
	private void CreatePresetValues(int width, int height)
	{
		tablePresetValues = new InputTablePresetValues[width, height];

		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				tablePresetValues[x, y] = new InputTablePresetValues();
			}
		}
	}

	/// <summary>
	/// For example, weightings of 3 and 2 give 5.
	/// </summary>
	public int CoreGroupItemCount
	{
		get
		{
			int count = 0;

			foreach (InputSetTemplate coreGroup in coreGroups)
			{
				count += coreGroup.weighting;
			}

			return count;
		}
	}

	private void UpdateSets()
	{
		foreach (InputSetTemplate coreGroup in coreGroups)
		{
			// This only adds, so lists longer than the weighting are never trimmed.
			for (int i = coreGroup.subtitles.Count; i < coreGroup.weighting; i++)
			{
				coreGroup.subtitles.Add("");
				coreGroup.inputValues.Add(new InputValueTemplate());
			}

			coreGroup.TrySetInputValues();
		}
	}

	[Serializable]
	public class InputSetTemplate
	{
		public int weighting = 0;
		public string title = "";
		public List<string> subtitles = new List<string>();
		public List<InputValueTemplate> inputValues = new List<InputValueTemplate>();

		public void TrySetInputValues()
		{
			// This reads inputValues at each subtitle index, so inputValues must be at least as
			// long as subtitles.
			for (int i = 0; i < subtitles.Count; i++)
			{
				if (!inputValues[i].stickyTitle)
				{
					inputValues[i].value = subtitles[i];
				}
			}
		}
	}

	[Serializable]
	public class InputValueTemplate
	{
		public bool readOnly = false;
		public bool stickyTitle = false;
		public bool toggle = false;
		public string value = "";
	}

	[Serializable]
	public class InputValueDefaultValues
	{
		public List<string> defaultValues; //default values for inputs when generated, to be changed by the client

		public InputValueDefaultValues(int coreGroupItemCount)
		{
			defaultValues = new List<string>();

			for (int i = 0; i < coreGroupItemCount; i++)
			{
				defaultValues.Add("");
			}
		}
	}
}
[Serializable]
public class InputTablePresetValues
{
	public Type type;

	public enum Type
	{
		inputField,
		toggleButton,
		passFailLabel,
		passFailStamp
	}

	public string value = "";

	public InputTablePresetValues()
	{
	}

	public InputTablePresetValues(Type type, string value)
	{
		this.type = type;
		this.value = value;
	}

	public InputTablePresetValues(InputTablePresetValues inputTablePresetValues)
	{
		// A null source logs an error and keeps the default type and empty value.
		if(inputTablePresetValues == null)
		{
			Debug.LogError("null on load");
			return;
		}
		this.type = inputTablePresetValues.type;
		this.value = inputTablePresetValues.value;
	}
}
