using System.Collections.Generic;
using UnityEngine;

public class XCalibration : MonoBehaviour
{
    /// <summary>
    /// CV mode returns the raw difference in units. Otherwise the result is percent of span: found
    /// 12.2, ideal 12, span 16 gives 1.25. A zero span yields infinity or NaN, not an exception.
    /// </summary>
    public static float CalculateError(float found, float ideal, float outputsignalRange, bool calculateForCV = false)
    {
        // In SightGauge mode the span comes from Constants.readWrite.inputSignalRange and
        // outputsignalRange is ignored.
        bool readMode = Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge];

        float error = 0;
        if (calculateForCV)
        {
            error = found - ideal;
        }
        else
        {
            if (readMode)
            {
                error = 100 * (found - ideal) / Constants.readWrite.inputSignalRange;

            }
            else
            {
                error = 100 * ((found - ideal) / outputsignalRange);


            }

        }

        return error;
    }

    public static float CalibrationValue(float inputPercentage, Vector2 outputRange)
    {
        // Linear map from percent to output: 25 on (4, 20) gives 16 * 0.25 + 4 = 8.
        float calvalue = (outputRange.y - outputRange.x) * (inputPercentage / 100) + outputRange.x;
        return calvalue;
    }

    public static float CalibrationPercentage( float inputValue, Vector2 inputRange)
    {
        // Computes (value - min) * 100 / (max - min): 8 on (4, 20) gives (800 - 400) / 16 = 25.
        float calcVal = inputValue * 100;
        float mini = inputRange.x * 100;
        float orng = inputRange.y - inputRange.x;

        calcVal -= mini;
        mini -= mini;
        calcVal -= mini;

        mini = 0;


        // A value at the minimum returns 0 even when the range is zero, avoiding 0/0.
        if (calcVal == 0) return 0;


        return calcVal / orng;
    } 

    public static float CalculateInputUnits( float inputPercentage, Vector2 inputRange, float outsignalLow, float outputSignalRange)
    {
        // Maps an output value back to input units: 12 with low 4 and span 16 on (0, 100) gives
        // 50.
        float calcVal = (inputRange.y - inputRange.x) * (inputPercentage - outsignalLow ) / outputSignalRange + inputRange.x;

        return calcVal;
    }

    public static float CalculateInputUnits(float inputPercentage, Vector2 inputRange, Vector2 outputRange)
    {
        // now we score the input units as the percentage should be on the output action
        float lowrange = outputRange.x; //e.g 0
        // This is the span, not the upper bound, as the overload expects.
        float highRange = outputRange.y - outputRange.x; //e.g 100

        return CalculateInputUnits(inputPercentage, inputRange, lowrange, highRange);
    }

    public static float FoundUnits(Vector2 inputRange, float foundValue, float outputSignalLow, float outputSignalRange)
    {
        // Same mapping as CalculateInputUnits with a low and a span.
        return (inputRange.y - inputRange.x) * ((foundValue - outputSignalLow) / outputSignalRange) + inputRange.x;
    }

    /// <summary>
    /// this is the normal state of the digital switch
    /// For modbus value read, its balance with 0 - Normally on and 1 - Normally off.
    /// It does the calculation for the digital switch and returns the calculated boolean value.
    /// </summary>
    /// <param name="oddRow"></param>
    /// <param name="foundLocal"></param>
    /// <param name="hmiState"></param>
    /// <returns></returns>
    public static bool DigitalSwitchState(bool oddRow, bool foundLocal, bool hmiState)
    {
        // Normal state 0: odd rows are true only when both inputs are true, even rows only when
        // both are false. Any other value swaps the rows.
        if (Constants.readWrite.digitalSwitchNormalState == 0)
        {
            if (oddRow) return (foundLocal && hmiState);
            return !(foundLocal || hmiState);
        }
        else
        {
            if (oddRow) return !(foundLocal || hmiState);
            return (foundLocal && hmiState);
        }
    }

    /// <summary>
    /// this method returns the digital switch state from the found local value,
    /// reversed depending on the row and the normal state of the switch.
    /// </summary>
    /// <param name="oddRow"></param>
    /// <param name="foundLocal"></param>
    /// <returns></returns>
    public static bool DigitalSwitchState(bool oddRow, bool foundLocal)
    {
        // Normal state 0 passes foundLocal through on odd rows and inverts it on even rows; any
        // other value swaps this.
        if (Constants.readWrite.digitalSwitchNormalState == 0)
        {
            if (oddRow) return foundLocal;
            return !foundLocal;
        }
        else
        {
            if (oddRow) return !foundLocal;
            return foundLocal;
        }
    }

    public static List<float> GetStandardCalibrationPoints(int calPoints)
    {
        List<float> list = new List<float>();

        // One point gives [0]; zero or negative gives an empty list. Otherwise points are evenly
        // spaced 0 to 100 inclusive: 5 gives 0, 25, 50, 75, 100.
        if (calPoints == 1)
        {
            list.Add(0);
        }
        else
        {
            for (int i = 0; i < calPoints; i++)
            {
                float value = 100 * ((1f / (calPoints - 1)) * i);
                list.Add(value);
            }
        }

        return list;
    }


    // now we can have the same structure of created points but reverse.
    public static List<float> GetUpDownCalibrationPoints(int calPoints)
    {
        // Returns an upward run from 0, then a downward run from 100, calPoints values in total: 4
        // gives 0, 50, 100, 50; 5 gives 0, 50, 100, 50, 0. Zero or negative gives an empty list.
        List<float> upward = new List<float>();
        List<float> downward = new List<float>();

        List<float> outwards = new List<float>();


        float up;
        float down;

        Vector2 range = new Vector2(0,100);

        if (calPoints == 1)
        {
            outwards.Add(range.x);
            return outwards;
        }

        // now we can think about the calibration point for the improved increasing and decreasing method
            up = calPoints / 2; // increasing points
            // Integer division happens before the float store: 5 gives 2.
            down = calPoints / 2; // decreasing point

        float diffRange = range.y - range.x;

        if (calPoints % 2 == 1)
        {

            for (int i = 0; i <= up; i++)
            {
                float uval = (diffRange / up) * i + range.x;
                float dval = range.y - (diffRange / up) * i;
                // The last step adds no upward point; it closes the odd run by returning to
                // upward[0].
                if (i != up)
                {
                    upward.Add(uval);
                    downward.Add(dval);
                } else if ( i == up && i > 0)
                {
                    downward.Add(upward[0]);
                }
            }
        }
        else
        {

            for (int i = 0; i < down; i++)
            {
                float uval = (diffRange / down) * i + range.x;
                float dval = range.y - (diffRange / down) * i;
                upward.Add(uval);
                downward.Add(dval);
            }
        }


        outwards.AddRange(upward);
        outwards.AddRange(downward);


        return outwards;
    }
}
