/*
 * When ENABLE_CONSOLE is on, an on-screen Debug button starts and stops capturing Unity log
 * messages into an in-memory buffer. The buffer is drawn in a scrolling area while capture runs.
 * Stopping writes the buffer to a text file in persistentDataPath and closes that file. Each start
 * opens a new file named with the game's start time and a running number. Once OnApplicationQuit
 * sets closing, every hook returns without doing anything.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class DebugConsole : Singleton<DebugConsole> {

	public static bool ENABLE_CONSOLE = Globals.DEBUG_BUILD && true;
	
	/// <summary>
	/// Number of the next log file; it starts at 1 and increases with each StartDebug.
	/// </summary>
	private int currentLogFile = 1;
	private StringBuilder stringBuilder;
	 
	private Vector2 scrollViewVector;
	
	private StreamWriter streamWriter;
	private bool isDebugEnabled;
	
	private string gameStartDate;
	
	private bool closing;
	
	void Start()
	{
		if(!ENABLE_CONSOLE)
			return;
		
		gameStartDate = DateTime.Now.ToString("yyyy-MM-dd__HH-mm-ss");
	}
	
	void OnApplicationQuit()
	{
		if(!ENABLE_CONSOLE)
			return;
		
		closing = true;		
	}
	
	public void Init() {
	
	}
	
	/// <summary>
	/// If capture is already running it is stopped first, so the previous file is flushed and
	/// closed before a new one opens. The quality settings are logged into each new capture.
	/// </summary>
	private void StartDebug() {
		if(!ENABLE_CONSOLE)
		  	return;
		
		if(closing)
			return;
		
		if(isDebugEnabled)
			StopDebug();
		
		stringBuilder = new StringBuilder();
 		string fileName = Application.persistentDataPath + "/ConsoleLog__" + gameStartDate + "__" + currentLogFile + ".txt";
 		streamWriter = File.CreateText(fileName);
 		
 		Application.RegisterLogCallback(HandleLog);
 		isDebugEnabled = true;
 		
 		currentLogFile++;
 		
 		Debug.Log("StartDebug DebugConsole on "+fileName);
 		
 		AttachParticularLogs();
	}
	
	private void StopDebug() {
		if(!ENABLE_CONSOLE)
		  	return;
		
		if(closing)
			return;
		
		Debug.Log("StopDebug");
		
		// Nothing reaches the file until capture stops; the whole buffer is written at once and
		// then emptied.
		streamWriter.Write(stringBuilder.ToString(0, stringBuilder.Length));
		stringBuilder.Remove(0, stringBuilder.Length);
		
		streamWriter.Close();
		Application.RegisterLogCallback(null);
		
 		isDebugEnabled = false;
	}
	
	private void HandleLog(string logString, string stackTrace, LogType type) {
		if(!ENABLE_CONSOLE)
		  	return;
		
		if(closing)
			return;
			
		if(!isDebugEnabled)
			return;
		
		// Messages containing "Skipping profile frame" are dropped.
		if(logString.Contains("Skipping profile frame"))
			return;
		
 		stringBuilder.Append(type.ToString()).Append(" || ");
 		stringBuilder.Append(DateTime.Now.ToString()).Append(" || ");
 		stringBuilder.Append(logString).Append("\n");
 		
 		// Stack traces are kept only for exceptions and errors.
 		if (type == LogType.Exception || type == LogType.Error) {
 			stringBuilder.Append(stackTrace).Append("\n");
 		}
	}
	 
	public void OnGUI() {
		if(!ENABLE_CONSOLE)
		  	return;
		
		if(closing)
			return;
		  
  		if (GUI.Button(new Rect(200, 5, 95, 25), "Debug")) {
   			if (!isDebugEnabled)
    			StartDebug();
   			else
    			StopDebug();
  		}
  		
  		if (isDebugEnabled)
  		{
   			GUI.Box(new Rect(5, 50, Screen.width-10, Screen.height-50), string.Empty);
	
   			GUILayout.BeginArea(new Rect(5, 50, Screen.width-10, Screen.height-50));
	
   			scrollViewVector = GUILayout.BeginScrollView(scrollViewVector,  
                GUILayout.Width(Screen.width-10),
                GUILayout.Height(Screen.height-50));
 
   				// The whole buffer is rebuilt into a string on every OnGUI call.
   				GUILayout.Label(stringBuilder.ToString(0, stringBuilder.Length));

   			GUILayout.EndScrollView();
   			GUILayout.EndArea();
  		}
	}
	
	private void AttachParticularLogs()
	{
		if(!ENABLE_CONSOLE)
		  	return;
		
		if(closing)
			return;
		
		Debug.Log("QualityHD: " + Singleton<Controller>.Instance.QualityHD);
		Debug.Log("ShouldOptimizePerformance: " + Singleton<Controller>.Instance.ShouldOptimizePerformance);
	}
}
