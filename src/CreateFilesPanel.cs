/*
 * A UI panel with no members of its own; all its behaviour comes from UIPanel.
 */
using Bitsplash.DatePicker;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CreateFilesPanel : UIPanel
{

}
