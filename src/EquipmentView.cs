/*
 * Wires the calibration form's input fields to a GraphCreation, so that editing points, ranges or
 * the maximum error rebuilds or checks the graph. Listeners added in OnEnable are removed in
 * OnDisable, and SetFresh prepares the form for a given instrument. The virtual members let
 * subclasses change these steps.
 */
using System;
using UnityEngine;
using TMPro;


public class EquipmentView : MonoBehaviour
{
	public TMP_Dropdown calibrationConductor;
	public TestGearToggleSetup testGear;
	public TMP_InputField date;
	public TMP_InputField maxPermissableError;
	public TMP_InputField calibrationPoints;
	public GraphCreation graphCreation;
	public TMP_InputField nextCalibration;
	public TMP_InputField inputRangeMin;
	public TMP_InputField inputRangeMax;
	public TMP_InputField outputRangeMin;
	public TMP_InputField outputRangeMax;
	public TMP_InputField notes;
	public UILastUsedDate lastUsedDate;


	public virtual void OnEnable()
	{
		// Points rebuild the graph only when editing ends, not on each keystroke;
		// calibrationPoints has no null check, so it must be assigned.
		calibrationPoints.onEndEdit.AddListener(OnPointsEndEdit);
		date.text = DateTime.Now.ToShortDateString();

		if(maxPermissableError){maxPermissableError.onValueChanged.AddListener(delegate(string e){
			MaxErrorUpdated();
		});}

		if(inputRangeMin){inputRangeMin.onValueChanged.AddListener(delegate(string e){
			InputRangeUpdated();
		});}

		if(inputRangeMax){inputRangeMax.onValueChanged.AddListener(delegate(string e){
			InputRangeUpdated();
		});}

		if(outputRangeMin){outputRangeMin.onValueChanged.AddListener(delegate(string e){
			OutputRangeUpdated();
		});}

		if(outputRangeMax){outputRangeMax.onValueChanged.AddListener(delegate(string e){
			OutputRangeUpdated();
		});}

	}


	public virtual void OnDisable()
	{
		calibrationPoints.onEndEdit.RemoveListener(OnPointsEndEdit);
		// RemoveAllListeners also drops runtime listeners added to these fields elsewhere.
		if(maxPermissableError){maxPermissableError.onValueChanged.RemoveAllListeners();}
		if(inputRangeMin){inputRangeMin.onValueChanged.RemoveAllListeners();}
		if(inputRangeMax){inputRangeMax.onValueChanged.RemoveAllListeners();}
		if(outputRangeMin){outputRangeMin.onValueChanged.RemoveAllListeners();}
		if(outputRangeMax){outputRangeMax.onValueChanged.RemoveAllListeners();}
	}


	public virtual void OnClose()
	{
	}


	private void OnPointsEndEdit(string e)
	{
		PointsUpdated();
	}


	void OutputRangeUpdated()
	{
		// Both ends must be filled: typing "0" into the minimum while the maximum is empty does
		// nothing.
		if(outputRangeMin.text.Length>0 && outputRangeMax.text.Length>0)
		{
			graphCreation.OutputRangedUpdated();
		}
	}


	void InputRangeUpdated()
	{
		if(inputRangeMin.text.Length>0 && inputRangeMax.text.Length>0)
		{
			graphCreation.InputRangeUpdated();	
		}
	}
	
	
	public virtual void AddAdditionalCalibrationPoint()
	{
		graphCreation.GenerateBlankSet();
	}


	public virtual void PointsUpdated()
	{
		graphCreation.GenerateSets();
	}


	void MaxErrorUpdated()
	{
		graphCreation.CheckMaxError();
	}
	
	
	public virtual void SetFresh( InstrumentObject i )
	{
		if (lastUsedDate) {
			lastUsedDate.OnCheck();
		}

		// Fills the conductor dropdown with the user group's users and preselects the last
		// selected user.
		Util.Set(calibrationConductor, InspecRealm.instance.GetUsersBelongingToUserGroup(), InspecRealm.instance.GetLastSelectedUser());

		InspecRealm.instance.GetLastSelectedUser();
		
		// A zero or negative interval falls back to 12, while an instrument due every 6 months
		// shows "6".
		if (i.calibrationDueEveryXMonthes > 0)
		{
			nextCalibration.text = i.calibrationDueEveryXMonthes.ToString();
		}
		else
		{
			nextCalibration.text = "12";
		}
	}
}
