/// <summary>
/// Ligação entre os tipos de objetivos da AI e os arquivos NN respectivos.
/// </summary>
public static class AIObjective_NNFile {
	
	/// <summary>
	/// NN files from corresponding objectives.
	/// </summary>
	public static int[] nn_file = 
		{
		3, //AIObjective.AGGRESSIVE         
		4, //AIObjective.DEFENSIVE          
		5, //AIObjective.AGGRESSIVE_DEFENSIVE       
		6, //AIObjective.PROVOCATIVE         
		1, //AIObjective.NONE                
		2, //AIObjective.INERT               
		7, //AIObjective.PANIC               
		8, //AIObjective.PANIC_SHIELD        
		10, //AIObjective.PANIC_AGGRESSIVE    
		11, //AIObjective.PANIC_DEFENSIVE     
		9, //AIObjective.PANIC_SHIT         
		12, //AIObjective.ESPORREIRO         
		13, //AIObjective.PREJUDICADO        
		14, //AIObjective.OPORTUNISTA        
		15, //AIObjective.OPORTUNISTA_AGRESSIVO      
		16, //AIObjective.OPORTUNISTA_DEFENSIVO      
		18, //AIObjective.DEBILITADO        
		19, //AIObjective.DEBILITADO_AGRESSIVO      
		17, //AIObjective.DEBILITADO_DEFENSIVO    
		20, //AIObjective.META               
		21  //AIObjective.TEST
	};
}
