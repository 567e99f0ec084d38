/*
 * Builds the gate list for one stage: a table row for each gate in track order and, for gates
 * other than start and finish, a pole on the map widget, while totalling the stage's polka and
 * sprint points. LoadEtapeGates reads the stage's static data, creates both kinds of object from
 * prefabs and then lays out the grid, scroll view and panel once. Unload destroys every child of
 * the grid and of the map widget. LoadEtapeGates only adds objects, so Unload should run before
 * another stage is loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GatesDetailsList : MonoBehaviour {

	public List<GateCell> Gates;
	public GameObject GateCellPrefab;
	public GameObject TopCell;
	public UIGrid Grid;
	public UIWidget MapWidget;
	public GameObject GatePolePrefab;
	
	public int EtapeId;
	/// <summary>
	/// These totals are filled in by LoadEtapeGates over all listed gates. They are reset to zero
	/// at the start of each load, but Unload leaves them as they are.
	/// </summary>
	public int PolkaPoints;
	public int SprintPoints;
	
	
	public void LoadEtapeGates(int etapeId){
		PolkaPoints = 0;
		SprintPoints = 0;
		
		int count = 0;
		// etapeId is 1-based, so stage 1 reads element 0. The last gate's tile position serves as
		// the stage length in tiles, both for placing poles and for working out distances.
		EtapeStaticData etape = GameDataManager.Instance.SingleplayerStateData.EtapesDataList[etapeId-1].StaticData;
		float etapUnitPosition = etape.LastGateStaticData.TilePosition;
		
		// Sorting by TilePosition puts the rows, and the pole ids, in the order the gates occur
		// along the track.
		var orderedGates = from gate in etape.EtapeGateStaticeDataDictionary.Values
							orderby gate.TilePosition
							select gate;
		
		foreach (var gate in orderedGates){
			// Gates whose Type is 0 are skipped entirely: they get no pole, no row and no points,
			// and count does not advance.
			if (gate.Type != 0){
				
				if (gate.Type != EtapeGateType.GATE_TYPE_START_LINE && 
					gate.Type != EtapeGateType.GATE_TYPE_FINISH_LINE){
					GameObject gatePoleGo = Instantiate(GatePolePrefab) as GameObject;
					gatePoleGo.transform.parent = MapWidget.transform;
					gatePoleGo.transform.localPosition = new Vector3(0, -83, 0);
					gatePoleGo.transform.localScale = Vector3.one;
					// count is still the index of the row this gate is about to get, so each
					// pole's id matches its row.
					gatePoleGo.name = count + "_gatePole";
					gatePoleGo.GetComponent<EtapeDetailsGatePole>().id = count;
					gatePoleGo.GetComponent<EtapeDetailsGatePole>().SetPoleType(gate.Type);
					gatePoleGo.GetComponent<EtapeDetailsGatePole>().SetPolePosition(etapUnitPosition, gate.TilePosition, MapWidget);
					
					// The pole prefab needs at least two children, because both the first and the
					// second are registered for the map help highlight.
					HelpController.Instance.AddItemToHighlight(gatePoleGo.transform.GetChild(0).gameObject, HelpController.HighlightStates.MAP);
					HelpController.Instance.AddItemToHighlight(gatePoleGo.transform.GetChild(1).gameObject, HelpController.HighlightStates.MAP);
				}
				
				GameObject gateGO = Instantiate(GateCellPrefab) as GameObject;
				gateGO.transform.parent = Grid.transform;
				gateGO.transform.localPosition = Vector3.zero;
				gateGO.transform.localScale = Vector3.one;
				gateGO.GetComponent<UIWidget>().leftAnchor = TopCell.GetComponent<UIPanel>().leftAnchor;
				gateGO.GetComponent<UIWidget>().rightAnchor = TopCell.GetComponent<UIPanel>().rightAnchor;
				gateGO.name = "0" + count + "_" + gate.Name;
				
				bool enableBg = false;
				// count is the row index here, so rows 0, 2, 4 and so on show the background
				// sprite and odd rows do not, which gives alternating stripes.
				if (count % 2 == 0){
					enableBg = true;
				}
				gateGO.GetComponent<UISprite>().enabled = enableBg;
				
				// Adds the values the helper returns for indices 0 through 14 of this gate.
				for (int i = 0; i < 15; i++){
					PolkaPoints += StatisticsHelper.Instance.PolkaPointForGate(etape, gate, i);
					SprintPoints += StatisticsHelper.Instance.GreenPointForGate(etape, gate, i);
				}
				
				count ++;
				
				GateCell gateCell = gateGO.GetComponent<GateCell>();
				if (gate.Name == null){
					gateCell.Name.text = "NONAME";
				}
				else{
					gateCell.Name.text = gate.Name.ToUpper();
				}
				
				// Distance is the gate's share of the stage's tile length times its kilometres. A
				// gate at tile 500 on a 2000-tile, 160 km stage shows 40, converted by the helper
				// where needed and formatted with no decimals.
				gateCell.Distance.text = Helpers.KilometersInMilesIfNecessary(((gate.TilePosition/etapUnitPosition)*etape.DistanceKM)).ToString("0.") + Localization.Localize("ID_DISTANCE_SUFFIX");
				// A percentage or length of zero is shown as a dash.
				gateCell.Percent.text = gate.SummitPercentage != 0 ? gate.SummitPercentage + "%" : "-";
				gateCell.Length.text = gate.SummitLength != 0 ? string.Empty + gate.SummitLength : "-";
				
				// Gate types not listed here keep the prefab's own sprite.
				switch (gate.Type){
				case EtapeGateType.GATE_TYPE_POLKA_HC:
					gateCell.Category.spriteName = "hc";
					break;
				case EtapeGateType.GATE_TYPE_POLKA_1:
					gateCell.Category.spriteName = "icon_1";
					break;
				case EtapeGateType.GATE_TYPE_POLKA_2:
					gateCell.Category.spriteName = "icon_2";
					break;
				case EtapeGateType.GATE_TYPE_POLKA_3:
					gateCell.Category.spriteName = "icon_3";
					break;
				case EtapeGateType.GATE_TYPE_POLKA_4:
					gateCell.Category.spriteName = "icon_4";
					break;
				case EtapeGateType.GATE_TYPE_INTERMEDIATE_SPRINT:
					gateCell.Category.spriteName = "icon_green";
					break;
				case EtapeGateType.GATE_TYPE_RESTOCK:
					gateCell.Category.spriteName = "icon_blue2";
					break;
				case EtapeGateType.GATE_TYPE_FINISH_LINE:
					gateCell.Category.spriteName = "red_flag";
					break;
				case EtapeGateType.GATE_TYPE_START_LINE:
					gateCell.Category.spriteName = "blue_flag";
					break;
				default:
					break;
				}
			}
		}
		
		Grid.Reposition();
		GetComponent<UIScrollView>().ResetPosition();
		GetComponent<UIPanel>().Refresh();
		
	}
	
	public void Unload(){
		
		// The children are collected first because destroying them while enumerating the transform
		// would change the collection being walked. DestroyImmediate removes them at once, so the
		// Reposition that follows no longer counts them.
		List<GameObject> gridChildren = new List<GameObject>();
		foreach (Transform child in Grid.transform)
        {
			gridChildren.Add(child.gameObject);
        }
		gridChildren.ForEach(child => DestroyImmediate(child));
		
		List<GameObject> mapChildren = new List<GameObject>();
		foreach (Transform child in MapWidget.transform)
        {
			mapChildren.Add(child.gameObject);
        }
		mapChildren.ForEach(child => DestroyImmediate(child));
	
		Grid.Reposition();
		GetComponent<UIScrollView>().ResetPosition();	
	}
}
