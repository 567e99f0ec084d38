/*
 * Track gate component exposed to AI as a point of interest, reporting its local x,y position and
 * whether its static data marks it as the finish line; its per-frame update does nothing.
 */
using UnityEngine;
using System;

public class Gate : MonoBehaviour,AIPointOfInterest  {
  public EtapeGateData Data;
  public Vector2 Position {
    get {
      return new Vector2(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y);
    }
    // Assignments are discarded, so Position always follows the transform.
    private set {
      //nothing
    }
  }
  // Use this for initialization
  void Start () {
  
  }
  
  // Update is called once per frame
  void Update () {
    if(!GameplayController.Instance.IsPaused()) {
    
    }
  }
  
  public override string ToString() {
    string s = "Gate: " + base.ToString() + "\n";
    s += "Position: " + Position.x + "," + Position.y + "\n";
    s += "Type: " + Data.StaticData.Type + "\n";
    s += "Finishing Line: " + Data.StaticData.IsFinishLine.ToString();
    return s;
  }
  
  public bool IsFinishingLine()
  {
    return Data.StaticData.IsFinishLine;
  }

  public Vector2 GetPosition()
  {
    return Position;
  }   
}
