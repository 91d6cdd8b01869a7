using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button that cycles through a list of labelled, coloured states on each click.
/// </summary>
public class UIBuildableSwitchButton : MonoBehaviour
{
    [SerializeField] private Button _switchButton;
    [SerializeField] private List<SwitchState> _states;
    [SerializeField] private Image _buttonBackground;
    [SerializeField] private TMP_Text _buttonLabel;

    /// <summary>
    /// Starts at the third state, so the states list must hold at least three entries before the
    /// visuals or value are read.
    /// </summary>
    private int _currentIndex = 2;

    [Serializable]
    public struct SwitchState
    {
        public string value;
        public Color color;
    }

    private void Awake()
    {
        _switchButton.onClick.AddListener(OnButtonClick);
    }

    private void Reset()
    {
        _switchButton = this.GetComponentInChildren<Button>();
        _buttonBackground = _switchButton.GetComponent<Image>();
        _buttonLabel = _switchButton.GetComponentInChildren<TMP_Text>();
    }


    public string GetValue()
    {
        return _states[_currentIndex].value;
    }

    /// <summary>
    /// An unknown value is ignored, leaving the current state and visuals unchanged.
    /// </summary>
    public void SetValue(string value)
    {
        for(int i = 0; i< _states.Count; i++)
        {
            if (_states[i].value == value)
            {
                _currentIndex = i;
                UpdateButtonVisuals();
                return;
            }
        }


    }

    public void SetStates(List<SwitchState> newStates)
    {
        _states.Clear();
        _states.AddRange(newStates);
        // Replacing the states resets to index 2, so the new list also needs at least three
        // entries.
        _currentIndex = 2;
        UpdateButtonVisuals();
    }

    public void OnButtonClick()
    {
        // Wraps back to the first state after the last; an empty list would divide by zero here.
        _currentIndex = (_currentIndex + 1) % _states.Count;
        UpdateButtonVisuals();
    }

    private void UpdateButtonVisuals()
    {
        _buttonBackground.color = _states[_currentIndex].color;
        _buttonLabel.text = _states[_currentIndex].value;
    }
}
