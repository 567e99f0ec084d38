/*
 * Places and styles one gate marker on the stage map. SetPoleType picks the top and bottom sprites
 * for a gate type. SetPolePosition anchors the pole horizontally at the fraction of the map width
 * given by its tile position. It raises the pole by 85 units when it lands within 70 units of the
 * pole with id - 1, unless that pole was already raised, so close neighbours alternate height. The
 * neighbour is looked up as a sibling named "<id - 1>_gatePole" and must already be positioned.
 */
using UnityEngine;

public class EtapeDetailsGatePole : MonoBehaviour 
{
    public UISprite topSprite;
    public UISprite bottomSprite;
    
    /// <summary>
    /// Also used to find the previous sibling, which is named "&lt;id - 1&gt;_gatePole".
    /// </summary>
    public int id;
    /// <summary>
    /// Set once this pole is lifted, which stops the next pole from lifting too.
    /// </summary>
    public bool isUpper;
    
    public void SetPoleType(EtapeGateType type)
    {
        switch (type)
        {
        // The finish line uses the same sprites as POLKA_1; types not listed leave both sprites
        // unchanged.
        case EtapeGateType.GATE_TYPE_FINISH_LINE:
            bottomSprite.spriteName = "dot_line_red";
            topSprite.spriteName = "icon_1";
            break;
        case EtapeGateType.GATE_TYPE_INTERMEDIATE_SPRINT:
            bottomSprite.spriteName = "dot_line_green";
            topSprite.spriteName = "icon_green";
            break;
        case EtapeGateType.GATE_TYPE_POLKA_1:
            bottomSprite.spriteName = "dot_line_red";
            topSprite.spriteName = "icon_1";
            break;
        case EtapeGateType.GATE_TYPE_POLKA_2:
            bottomSprite.spriteName = "dot_line_red";
            topSprite.spriteName = "icon_2";
            break;
        case EtapeGateType.GATE_TYPE_POLKA_3:
            bottomSprite.spriteName = "dot_line_red";
            topSprite.spriteName = "icon_3";
            break;
        case EtapeGateType.GATE_TYPE_POLKA_4:
            bottomSprite.spriteName = "dot_line_red";
            topSprite.spriteName = "icon_4";
            break;
        case EtapeGateType.GATE_TYPE_POLKA_HC:
            bottomSprite.spriteName = "dot_line_red";
            topSprite.spriteName = "hc";
            break;
        case EtapeGateType.GATE_TYPE_RESTOCK:
            bottomSprite.spriteName = "dot_line_blue";
            topSprite.spriteName = "icon_blue2";
            break;
        }	
    }
    
    public void SetPolePosition(float maxTilesForMap, int tilePosition, UIWidget mapContainer)
    {
        // x is the map container's drawn width and y is this pole's drawn width.
        int x = (int)(Mathf.Abs(mapContainer.drawingDimensions.x) + Mathf.Abs(mapContainer.drawingDimensions.z));
        int y = (int)(Mathf.Abs(GetComponent<UIWidget>().drawingDimensions.x) + 
            Mathf.Abs(GetComponent<UIWidget>().drawingDimensions.z));
        
        // Example: with x = 1000, maxTilesForMap = 200, tilePosition = 50 and y = 20, leftValue =
        // 250 - 10 = 240 and rightValue = -1000 + 250 + 10 = -740. That gives a 20-unit pole
        // centred 250 units from the map's left edge.
        int leftValue = (int)(tilePosition * x / maxTilesForMap) - y / 2;
        int rightValue = -x + (int)(tilePosition * x / maxTilesForMap) + y / 2;	
            
        GetComponent<UIWidget>().leftAnchor.target = mapContainer.transform;
        GetComponent<UIWidget>().leftAnchor.absolute = leftValue;
        
        GetComponent<UIWidget>().rightAnchor.target = mapContainer.transform;
        GetComponent<UIWidget>().rightAnchor.absolute = rightValue;
        
        Transform obj = transform.parent.FindChild((id - 1) + "_gatePole");
        Transform pole = obj;
        
        // obj is null for the first pole; closeness is measured on the left anchors of the two
        // poles.
        if (obj && Mathf.Abs(leftValue - pole.GetComponent<UIWidget>().leftAnchor.absolute) < 70 && !pole.GetComponent<EtapeDetailsGatePole>().isUpper)
        {
            isUpper = true;
            GetComponent<UIWidget>().topAnchor.target = mapContainer.transform;
            // Adds to the existing top offset rather than setting it.
            GetComponent<UIWidget>().topAnchor.absolute += 85;
        }
    }
}
