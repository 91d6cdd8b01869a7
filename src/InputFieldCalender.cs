using System;
 using System.Globalization;
 using System.Text.RegularExpressions;
 using TMPro;
 using UnityEngine;

public class InputFieldCalender : MonoBehaviour
{
    [SerializeField] private TMP_InputField inputField;
    /// <summary>
    /// Runs in the editor when the component is added or reset, to fill the field reference.
    /// </summary>
    public void Reset()
    {
        inputField = GetComponentInChildren<TMP_InputField>();
        
        if (inputField == null)
        {
            Debug.LogError("No TMP_InputField component found in children.");
        }
    }

    void OnEnable()
    {
        if (inputField != null)
        {
            inputField.onEndEdit.AddListener(ValidateAndConvertDate);
        }
    }

    void OnDisable()
    {
        if (inputField != null)
        {
            inputField.onEndEdit.RemoveListener(ValidateAndConvertDate);
        }
    }

    private void ValidateAndConvertDate(string text)
    {
        // Accepts day, month, then a two or four digit year with -, space, / or . separators. Day
        // 31 in any month passes this check.
        Regex regex = new Regex(@"^(0[1-9]|[12][0-9]|3[01])[- /.](0[1-9]|1[012])[- /.]((19|20)?\d\d)$");
        
        if(regex.IsMatch(text))
        {
            // Hyphen and space separators pass the regex but match none of these formats, and
            // impossible dates such as 31/02 fail parsing; in both cases the text is left
            // unchanged.
            string[] formats = {"dd/MM/yyyy", "dd/MM/yy", "dd.MM.yyyy", "dd.MM.yy" };
            if (DateTime.TryParseExact(text,formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                Debug.Log($"Date converted: {date}");
            }
        }
        else
        {
            Debug.Log("Invalid date format! Setting to current date.");
            // Only text that fails the pattern is replaced, with today's date in dd/MM/yyyy.
            inputField.text = DateTime.Today.ToString("dd/MM/yyyy");
        }
    }
}
