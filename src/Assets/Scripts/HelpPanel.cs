/*
 * Turns a full-screen overlay into a help step that spotlights chosen widgets of MainPanel by
 * dimming all the others, and dismisses itself on a tap. Start adds a 3000 by 3000 collider and
 * routes clicks to Tap. Highlight hides the overlay's children, then HighlightDelay shows them and
 * dims the other widgets, keeping their non-white colors in two dictionaries. Unhighlight puts
 * those colors back and clears them. Tap asks the HelpController Delegate to close this panel, but
 * only once HighlightDelay has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class HelpPanel : MonoBehaviour
{
    public const int HELP_BROWSE_TO_TOPOLOGY_SIZE = HelpPanelEnum.ETAPA_DETAILS; // the stage details' help, over the stage's profile
    /// <summary>
    /// Widgets on these GameObjects keep their colors and stay bright; every other widget under
    /// MainPanel is dimmed.
    /// </summary>
    public List<GameObject> HighlightedItems = new List<GameObject>();

    public UIPanel MainPanel;
    private bool highlighted = false;

    private Dictionary<UIWidget, Color> OriginalColors;
    private Dictionary<UILabel, Color> OriginalOutlineColors;

    public int GroupIndex = 0;
    public HelpController Delegate;
    public bool isFirst = false;

    private void Start()
    {
        // The oversized collider catches taps anywhere on the screen, not only on the visible help
        // graphics.
        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3(3000f, 3000f, 1f);

        UIButtonMessage msg = gameObject.AddComponent<UIButtonMessage>();
        msg.target = gameObject;
        msg.functionName = "Tap";
    }

    private bool onHighlight = false;

    public void Highlight( bool clicked = true )
    {
        // Until HighlightDelay runs, taps are ignored, including during the 0.5 s wait used for
        // the first panel.
        onHighlight = false;
        foreach ( Transform child in transform )
        {
            if ( child.name != "Collider" )
            {
                child.gameObject.SetActive( false );
            }
        }

        // Only an automatic, non-click call on the first panel waits 0.5 s. Every other call
        // highlights at once.
        if ( !clicked && isFirst )
        {
            Invoke( "HighlightDelay", 0.5f );
        }
        else
        {
            HighlightDelay();
        }
    }

    public void HighlightDelay()
    {
        // The flag makes a repeated call do nothing, so colors that are already dimmed are never
        // saved and dimmed a second time.
        if ( !highlighted )
        {
            onHighlight = true;
            foreach ( Transform child in transform )
            {
                if ( child.name != "Collider" )
                {
                    child.gameObject.SetActive( true );
                }
            }

            UIWidget[] widgets = MainPanel.GetComponentsInChildren<UIWidget>();
            OriginalColors = new Dictionary<UIWidget, Color>();
            OriginalOutlineColors = new Dictionary<UILabel, Color>();
            foreach ( UIWidget widget in widgets )
            {
                if ( !HighlightedItems.Contains( widget.gameObject ) )
                {
                    // Only non-white colors are saved, because Unhighlight restores pure white to
                    // any widget that has no entry. For example, (1,1,1,1) dims to (0.3,0.3,0.3,1)
                    // and is later reset to white, while (0.5,1,1,1) is saved and restored
                    // exactly.
                    if ( widget.color.r != 1f || widget.color.g != 1f || widget.color.b != 1f || widget.color.a != 1f )
                    {
                        OriginalColors[widget] = widget.color;
                    }
                    widget.color = new Color( widget.color.r * 0.3f, widget.color.g * 0.3f, widget.color.b * 0.3f, widget.color.a );

                    // try to find an outline
                    UILabel label = widget.gameObject.GetComponent<UILabel>();
                    if ( label != null )
                    {
                        if ( label.effectColor.r != 1f || label.effectColor.g != 1f || label.effectColor.b != 1f || label.effectColor.a != 1f )
                        {
                            OriginalOutlineColors[label] = label.effectColor;
                        }
                        // Outlines are dimmed harder than the widgets: RGB goes to 30% and alpha
                        // to 20%, while widget alpha is left unchanged.
                        label.effectColor = new Color( label.effectColor.r * 0.3f, label.effectColor.g * 0.3f, label.effectColor.b * 0.3f, label.effectColor.a * 0.2f );
                    }
                }
            }

            highlighted = true;
        }
    }

    public void Unhighlight()
    {
        // The guard is needed because both dictionaries are null before the first highlight and
        // again after each unhighlight.
        if ( highlighted )
        {
            UIWidget[] widgets = MainPanel.GetComponentsInChildren<UIWidget>();
            foreach ( UIWidget widget in widgets )
            {
                if ( !HighlightedItems.Contains( widget.gameObject ) )
                {
                    if ( OriginalColors.ContainsKey( widget ) )
                    {
                        widget.color = OriginalColors[widget];
                    }
                    else
                    {
                        widget.color = new Color( 1f, 1f, 1f, 1f );
                    }

                    // try to find an outline
                    UILabel label = widget.gameObject.GetComponent<UILabel>();
                    if ( label != null )
                    {
                        if ( OriginalOutlineColors.ContainsKey( label ) )
                        {
                            label.effectColor = OriginalOutlineColors[label];
                        }
                        else
                        {
                            label.effectColor = new Color( 1f, 1f, 1f, 1f );
                        }
                    }
                }
            }

            OriginalColors = null;
            OriginalOutlineColors = null;
            highlighted = false;
        }
    }


    public void Tap()
    {
        // The sound and the dismiss request happen only after HighlightDelay has shown the panel.
        if ( onHighlight )
        {
            Singleton<SoundManager>.Instance.PlaySound( "MENU_SELECT", false );

            if ( Delegate != null )
            {
                Delegate.PanelShouldDismiss( this );
            }            
        }
    }
}
