using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ToggleTestGear : MonoBehaviour
{
	[SerializeField]
	Toggle toggle;
	[SerializeField]
	TMP_Text testGearName, date;
	public string TextValue => testGearName.text;
	public bool isOn { get => toggle.isOn; set => toggle.isOn = value; }
	/// <summary>
	/// Every entry overload clears the toggle, so a freshly listed row always starts unselected.
	/// </summary>
	internal void Set(TestGearDetail i)
	{
		testGearName.text = i.humanReadable;
		date.text = i.calibrationExpiry;
		toggle.isOn = false;
	}
	internal void Set(TestGearSetDetail i)
	{
		testGearName.text = i.humanReadable;
		date.text = i.calibrationExpiry;
		toggle.isOn = false;
	}
	/// <summary>
	/// Leaves the date label untouched, so a reused row keeps whatever date it showed before.
	/// </summary>
	internal void Set(string i, bool set)
	{
		testGearName.text = i;
		toggle.isOn = set;
	}
	internal void Set(TestGearDetail i, bool set)
	{
		testGearName.text = i.humanReadable;
		date.text = i.calibrationExpiry;
		toggle.isOn = set;
	}
	internal void Set(TestGearSetDetail i, bool set)
	{
		testGearName.text = i.humanReadable;
		toggle.isOn = set;
		date.text = i.calibrationExpiry;
	}

}
