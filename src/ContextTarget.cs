using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using static ContextOptions;

public class ContextTarget : SerializedMonoBehaviour
{
    [SerializeField] private ContextFramingWindow window;
    public Dictionary<ContextOption, UIPanel>       panelByButtons;
    public Dictionary<Type, UIPanel> panelsByType;

    public List<UIPanel> panels = new();
    public static ContextTarget instance;

    private void UpdatePanels( )
    {
        foreach( var panel in panels ) {
            foreach( var option in panel.contextOptions ) {
                if( option.available ) option.availability = ContextOptionAvailablility.Availability.always;
                else option.availability                   = ContextOptionAvailablility.Availability.not;
            }
        }
    }

    /// <summary>
    /// Returns the first showing panel in the reversed list, or null when nothing is open.
    /// </summary>
    public UIPanel UppermostOpenedPanel
    {
        get {
            foreach( var panel in panels )
                if( panel.Showing )
                    return panel;

            return null;
        }
    }

    void Start()
    {
        // Static helpers use this instance, so none of them may be called before Start has run.
        instance = this;
  
        window.subview.SetOff();

        SystemState.UpdatePosition += OnSelectSearchOption;
    }

    void OnDestroy()
    {
        SystemState.UpdatePosition -= OnSelectSearchOption;
    }

    /// <summary>
    /// Runs in the editor only, so panels and panelsByType are rebuilt when the object is edited
    /// and then serialized; panels added at runtime are not registered.
    /// </summary>
    private void OnValidate() {
        var panels = GetComponentsInChildren<UIPanel>();
        this.panels = panels.ToList();
        // Children are gathered in hierarchy order, so after reversing, the last child comes first
        // and UppermostOpenedPanel checks the topmost drawn panel before the ones beneath it.
        this.panels.Reverse();

        panelsByType = new();
        panelsByType.Clear();
        foreach( var panel in panels ) {
            // Add throws if two child panels share a concrete type, so each panel class may appear
            // only once under this object.
            panelsByType.Add( panel.GetType(), panel );
        }
    }


    public static T GetPanel<T>()
    {
        var panel = instance.panels.OfType<T>().FirstOrDefault();
        return panel;
    }

    public static T ShowPanel<T>(bool hideOtherPanels = false) where T : UIPanel
    {
        if( hideOtherPanels ) {
            foreach( var panel in instance.panels ) {
                panel.Show(false);
            }
        }


        var panelOfType = instance.panels.OfType<T>().FirstOrDefault();
        // Throws if no panel of type T is registered, because FirstOrDefault returns null.
        panelOfType.Show(true);
        return panelOfType;
    }

    public static T ShowPanel<T>(UIPanel.OverrideContext overrideContext, bool hideOtherPanels = false)
        where T : UIPanel
    {
        if( hideOtherPanels ) {
            foreach( var panel in instance.panels ) {
                panel.Show(false);
            }
        }

        var panelOfType = instance.panels.OfType<T>().FirstOrDefault();
        panelOfType.overrideContext = overrideContext;
        Debug.Log( "Override context set");
        panelOfType.Show(true);
   
        return panelOfType;
    }

    public static UIPanel ShowPanel( Type t, bool hideOtherPanels = false) {
        if( hideOtherPanels ) {
            foreach( var panel in instance.panels ) {
                panel.Show( false );
            }
        }

        // Other panels are hidden first, then the instance overload shows the target and sets up
        // its subview.
        return instance.ShowPanel( t, true, null );
    }

    public static void SendStringParameter(string s) {
        instance.SendPanelStringParameter( s );
    }
    public void SendPanelStringParameter(string s) {
        UppermostOpenedPanel.SendStringParameter( s );
    }

    public static UIPanel ShowPanel(Type t, UIPanel.OverrideContext context )
    {
        return instance.ShowPanel( t, true, context );
    }
    /// <summary>
    /// An unknown type is logged and returns null rather than throwing; unlike the generic
    /// overloads, this path also updates the subview.
    /// </summary>
    public UIPanel ShowPanel( Type t, bool show = true, UIPanel.OverrideContext overrideContext = null ) {
        if( panelsByType.ContainsKey( t ) ) {
            if( overrideContext != null )
                panelsByType[t].overrideContext = overrideContext;
            panelsByType[t].Show( show );
            if( show ) PollForMobileButtonsOrSubpanels( panelsByType[t] );
            return panelsByType[t];
        } else Debug.LogError( "Unable to locate panel " + t );

        return null;
    }

    public UIPanel Panel( Type t ) {
        return panelsByType[t];
    }

    /// <summary>
    /// On mobile builds, mobile buttons take priority over subpanels; when there are neither, the
    /// subview is switched off.
    /// </summary>
    public void PollForMobileButtonsOrSubpanels(UIPanel uIPanel) {
        if( Constants.mobileBuild && uIPanel.mobilebuttons != null && uIPanel.mobilebuttons.Count > 0 )
            window.subview.Set( uIPanel.mobilebuttons );
        else {
            if( uIPanel.ContainsSubPanels ) 
                window.subview.Set( uIPanel.Subpanels );
            else window.subview.SetOff();
        }
    }



    private void OnSelectSearchOption( SystemState.Position p, bool updateDomain) {
        // Inspecting an asset, or a position change without updateDomain, leaves the panels as
        // they are; any other change shows only the search panel.
        if( p == SystemState.Position.AssetInspect || !updateDomain) {
            Debug.Log( "Dropping anything further, examining asset" + updateDomain );
            return;
        }

        foreach( var panel in panels )
            if( panel is SearchPanel )
                panel.Show( true );
            else panel.Show( false );
    }


    public void ContextSelect( ContextOption option)
    {
        if( panelByButtons.ContainsKey( option) ) {
            var target = panelByButtons[option];
            if( target.exclusivePanel ) {
                // Closing the top panel must make it stop Showing, or this loop never ends.
                while( UppermostOpenedPanel != null )
                    UppermostOpenedPanel.ClosePanel();
            }
            // The edit option reuses the create-client panel: the override context has to be set
            // before Show so that opening sees it, and Set fills the fields only after the panel
            // is showing.
            if( option == ContextOption.EditContext ){
                UICreateClientPanel edit = (UICreateClientPanel)target;
                edit.overrideContext = edit.modifyClient;
            }
            target.Show(true);

            if( option == ContextOption.EditContext )
                ((UICreateClientPanel)target).Set();
        } else Action( option );
  
    }

    void Action( ContextOption option)
    {
        Debug.Log( "ACTION" + option);
         var panel = UppermostOpenedPanel;
         if( panel == null ) {
             Debug.LogWarning("no panels opened");
             return;
         }

        // Back and CloseWindow hide the top panel and then reopen whichever panel is now on top, so
        // it can refresh itself.
        if( option == ContextOption.Back || option == ContextOption.CloseWindow) {
            if( panel is AttachPanel) {
                panel.SendAction( option);
            }
            panel.Show(false);
            if( UppermostOpenedPanel )
                UppermostOpenedPanel.OnOpen();
        } else if( option == ContextOption.LogOut ) {
            InspecRealm.instance.Logout();
            ShowPanel( typeof(LoginPanel), true);
        } else if ( option == ContextOption.ShowPopupHelp) {
            panel.ShowPopupHelp();
        } else if ( option == ContextOption.Home ) {
            SystemState.UpdatePosition(SystemState.Position.Open, true);
        } else {
            panel.SendAction( option);
            // When the action closed the panel, the panel beneath is reopened, if another panel
            // is still showing.
            if( !panel.Showing ) {
                if( UppermostOpenedPanel )
                    UppermostOpenedPanel.OnOpen();
            }
        }
    }


}
