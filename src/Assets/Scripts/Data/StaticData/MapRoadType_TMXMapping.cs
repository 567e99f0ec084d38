/// <summary>
/// Ligação entre os tipos de estradas e as text value correspondentes no arquivo tmx.
/// </summary>
public static class MapRoadType_TMXMapping {

    /// <summary>
    /// The array index is cast to MapRoadType, so the entry order must match the enum's declaration
    /// order.
    /// </summary>
    public static string[] tmxValues = { 
                                        "2",    //MapRoadType.FLAT                    
		                                "4",    //MapRoadType.ROUGH                   
                                        "12",   //MapRoadType.SNAKE                   
                                        "6",    //MapRoadType.SLIPPERY				  
                                        "14",   //MapRoadType.SEGMENTED		          
                                        "20",   //MapRoadType.EXIT_LEFT               
                                        "21",   //MapRoadType.EXIT_RIGHT              
                                        "22",   //MapRoadType.HEIGHT_CURVED_RIGHT     
                                        "23",   //MapRoadType.HEIGHT_CURVED_LEFT      
                                        "24",   //MapRoadType.HEIGHT_STRAIGHT_LINE    
                                        "25",   //MapRoadType.SLOPE_STRAIGHT_LINE     
                                        "26",   //MapRoadType.SLOPE_CURVED_LEFT       
                                        "27",   //MapRoadType.SLOPE_CURVED_RIGHT      
    };

	/// <summary>
	/// Returns the road type by the text value of the tmx map file
	/// </summary>
	/// <returns>The map road type.</returns>
	/// <param name="tmx_value">Tmx_value.</param>
	public static MapRoadType GetMapRoadType(string tmx_value) {
        for (int i = 0; i < tmxValues.Length; i++) {
            // This is an exact, case-sensitive match. A null tmx_value throws here.
            if (tmx_value.Equals(tmxValues[i]))
                return (MapRoadType)i;
        }

        // Any value not in the table falls back to FLAT.
        return MapRoadType.FLAT;
	}
}
