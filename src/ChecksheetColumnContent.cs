using System;
using TMPro;
using UnityEngine;

public class ChecksheetColumnContent : MonoBehaviour
{
   [SerializeField] private TMP_Text number;
   [SerializeField] private TMP_Text inspectionBlurb;
   [SerializeField] private TMP_InputField remarks;
   [SerializeField] private UIBuildableSwitchButton failPassNA;

   /// <summary>
   /// Set the state of this UI with default provided values
   /// </summary>
   /// <param name="e">Object holding the inspection data, by reference</param>
   /// <param name="number">The numberical value of the row</param>
   public void Set(CheckSheetInspectionElement e, int number)
   {
      // Row numbers are 1-based and shown as "1.", "2." and so on.
      this.number.text = number.ToString() + ".";
      inspectionBlurb.text = e.inspection;
   }

   /// <summary>
   /// Set the state of this UI based upon a pre-existing data object
   /// </summary>
   /// <param name="c">pre-existing data object</param>
   public void Set(DataColumn c)
   {
      // row1 holds the inspection text, row2 the remarks and row3 the fail/pass/NA state, matching
      // ToRealmObject.
      inspectionBlurb.text = c.row1;
      remarks.text = c.row2;
      failPassNA.SetValue(c.row3);
   }

   /// <summary>
   /// Convert this object into a datacolumn object, for use with server transactions
   /// </summary>
   /// <returns></returns>
   internal DataColumn ToRealmObject()
   {
      return new()
      {
         row1 = inspectionBlurb.text,
         row2 = remarks.text,
         row3 = failPassNA.GetValue()
      };
   }
}
