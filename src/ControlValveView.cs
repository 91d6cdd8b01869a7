using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ControlValveView : EquipmentView
{
     [SerializeField] public Toggle onUpDownToggle;
     [SerializeField] public Toggle reverseActing;
     [SerializeField] public Toggle zeroAdjusted;
     [SerializeField] public Toggle spanAdjusted;
     [SerializeField] public Toggle instrumentAdjusted;
     [SerializeField] public Toggle valveStokedFromControl;
     [SerializeField] public Toggle valveTravelNonLinear;
     [SerializeField] public Toggle loop;
     [SerializeField] public Toggle scada;
     [SerializeField] public Toggle timing;
     [SerializeField] private Button addCalibrationPoint;
     [SerializeField] public UIManualUnitToggle outputUnitValue;
     [SerializeField] public UIManualUnitToggle inputUnitValue;
     [SerializeField] private TMP_Text inputUnit;
     [SerializeField] private TMP_Text idealUnit;
     [SerializeField] private TMP_Text foundUnit;
     [SerializeField] private TMP_Text leftUnit;
     [SerializeField] public TMP_InputField offsetAtFound;
     [SerializeField] public TMP_InputField offsetAtLeft;
     [SerializeField] public TMP_InputField closeAtFound;
     [SerializeField] public TMP_InputField closeAtLeft;
     [SerializeField] public TMP_InputField supplyAirPressureFound;
     [SerializeField] public TMP_InputField supplyAirPressureLeft;
     [SerializeField] public TMP_InputField valveStrokeOpen;
     [SerializeField] public TMP_InputField valveStrokeClose;
     [SerializeField] public TMP_Dropdown airPresureUnit;
     [SerializeField] private CanvasGroup timingCanvas;
     
     /// <summary>
     /// Listeners are added each time the view is enabled and removed in OnDisable, which keeps
     /// them from stacking up.
     /// </summary>
     public override void OnEnable()
     {
          base.OnEnable();

          onUpDownToggle.onValueChanged.AddListener( (e) => {
               graphCreation.GenerateSets(); } );          
          reverseActing.onValueChanged.AddListener( (e) => {
               graphCreation.GenerateSets(); } );
          addCalibrationPoint.onClick.AddListener( ()=>{
               graphCreation.GenerateBlankSet();
          });
          // The dropdown passes the chosen index, and the handler looks that index up to get the
          // unit label.
          inputUnitValue.dropdown.onValueChanged.AddListener( (e) => {
               OnInputChanged( inputUnitValue.dropdown.options[e].text); } );
          outputUnitValue.dropdown.onValueChanged.AddListener( (e) => {
              OnOutputChanged( outputUnitValue.dropdown.options[e].text); } );
          loop.onValueChanged.AddListener( (e) => {
              LoopOn( e); } );
          scada.onValueChanged.AddListener( (e) => {
              Scada( e); } );   
          timing.onValueChanged.AddListener( (e) => {
              Timing( e); } );   
     }

     private void Timing(bool b) {
          Util.EnableCanvasGroup( timingCanvas, b);
     }
     
     private void LoopOn( bool b) {
          Debug.Log( "Change");
          // Stores the flag under a shared UI state key and then asks every listener to refresh
          // from that state.
          Constants.uiStateByKey[Constants.UIUpdateOptions.ControlValveLoop] = b;
          Constants.controlUIUpdate();
     }
     private void Scada( bool b) {
          Debug.Log( "Change");
          Constants.uiStateByKey[Constants.UIUpdateOptions.SCADA] = b;
          Constants.controlUIUpdate();
     }

     public override void OnDisable()
     {
          base.OnDisable();
          onUpDownToggle.onValueChanged.RemoveAllListeners();
          reverseActing.onValueChanged.RemoveAllListeners();
          addCalibrationPoint.onClick.RemoveAllListeners();
          inputUnitValue.dropdown.onValueChanged.RemoveAllListeners();
          outputUnitValue.dropdown.onValueChanged.RemoveAllListeners();
          scada.onValueChanged.RemoveAllListeners();
          loop.onValueChanged.RemoveAllListeners();
          timing.onValueChanged.RemoveAllListeners();

      }
     
     private void OnInputChanged(string text)
     {
         Debug.Log( "Input value changed, nothing further done");
     }
     
     private void OnOutputChanged(string text) {

     }

     internal void Set( ControlValveCalibrationDataObject t) {
          Util.Set( 
               calibrationConductor, 
               InspecRealm.instance.GetUsersBelongingToUserGroup(), 
               t.baseObject.calibrationConductedBy);
          
          // Shown in the device's local time zone and short date format.
          date.text = t.baseObject.date.LocalDateTime.ToShortDateString();

          testGear.Set(t.baseObject.testGearData, t.baseObject.inspectionData);
          instrumentAdjusted.isOn = t.instrumentAdjusted;
          onUpDownToggle.isOn = t.upAndDown;
          reverseActing.isOn = t.reverseActing;

          outputUnitValue.Set(t.baseObject.outputUnit);
          inputUnitValue.Set(t.baseObject.inputUnit);
          maxPermissableError.text = t.baseObject.maxError.ToString();
          
          zeroAdjusted.isOn              = t.zeroAdjusted;
          spanAdjusted.isOn              = t.spanAdjusted;
          instrumentAdjusted.isOn        = t.instrumentAdjusted;
          valveStokedFromControl.isOn    = t.valveStokedFromControl;
          valveTravelNonLinear.isOn      = t.valveTravelNonLinear;
          scada.isOn = t.scada;
          loop.isOn = t.cvLoop;
          timing.isOn = t.timing;

          // The toggle's handler may not fire if the value did not change, so the canvas state is
          // set directly from the saved timing flag.
          Util.EnableCanvasGroup( timingCanvas, t.timing);
          
          valveStrokeOpen.text = t.valveStrokeTimingOpen.ToString( );
          valveStrokeClose.text = t.valveStrokeTimingClose.ToString( );
          
          // The range fields are set without notify so that loading a record does not fire their
          // change handlers.
          inputRangeMin.SetTextWithoutNotify(t.baseObject.inputMin);
          inputRangeMax.SetTextWithoutNotify(t.baseObject.inputMax);
          
          outputRangeMin.SetTextWithoutNotify(t.baseObject.outputMin);
          outputRangeMax.SetTextWithoutNotify(t.baseObject.outputMax);

          offsetAtFound.text = t.offsetAtFound.ToString();
          offsetAtLeft.text = t.offsetAtLeft.ToString();
          closeAtFound.text = t.closeAtFound.ToString();
          closeAtLeft.text = t.closeAtLeft.ToString();
          supplyAirPressureFound.text = t.supplyAirPressureFound.ToString();
          supplyAirPressureLeft.text = t.supplyAirPressureLeft.ToString();
          airPresureUnit.value = t.airPresureUnitIndex;
          notes.text = t.baseObject.notes;
          
     }


     /// <summary>
     /// Resets the view for a new calibration: the input range comes from the instrument and the
     /// output defaults to 4-20 mA, with maximum error 1.
     /// </summary>
     public override void SetFresh( InstrumentObject i) {
          base.SetFresh( i);
          testGear.SetupDefault();
          onUpDownToggle.isOn = reverseActing.isOn = false;
          maxPermissableError.text = "1";

          inputRangeMin.text = i.range.x.ToString( );
          inputRangeMax.text = i.range.y.ToString( );
          inputUnitValue.Set( i.rangeValue);
          
          outputRangeMin.text = "4";
          outputRangeMax.text = "20";
          outputUnitValue.Set("mA");

          zeroAdjusted.isOn              = false;
          spanAdjusted.isOn              = false;
          instrumentAdjusted.isOn        = false;
          valveStokedFromControl.isOn    = false;
          valveTravelNonLinear.isOn      = false;
          scada.isOn = false;
          loop.isOn = false;
          timing.isOn = false;
          Util.EnableCanvasGroup( timingCanvas, false);
          valveStrokeClose.text = valveStrokeOpen.text = "";
          
          notes.text                     = "";
          offsetAtFound.text = "";
          offsetAtLeft.text = "";
          closeAtFound.text = "";
          closeAtLeft.text = "";
          supplyAirPressureFound.text = "";
          supplyAirPressureLeft.text = "";
          // Index 0 is the first option in the air pressure unit dropdown.
          airPresureUnit.value = 0;

     }
     

}
