using UnityEngine;
using System;
using System.Collections.Generic;

// The road of a stage: built by MapBuilder from the stage's tiled map file, read by the cyclists, the camera and the AI.
// Tile i of the road spans the scene x values [i * RoadElementWidthInSceneValues, (i + 1) * RoadElementWidthInSceneValues).
public class Map : MonoBehaviour
{
	public const int ROAD_LANES_COUNT = 16;
	public const float ROAD_LANE_HEIGHT = 0.1f;
	public const int AVERAGE_ROAD_TYPE_TILES_AROUND = 2;
	public const int INVALID_GATE_LOOKAHEAD_TILES = 10;

	// the angles of the road, as the cyclists' physics tilt cache uses them
	public const float LIGHT_SLOPE_ANGLE = 10.0f;
	public const float HARD_SLOPE_ANGLE = 24.2f;

	public EtapeData EtapeData;

	public int LengthInTiles { get; private set; }
	public float LengthInSceneValue;

	public EtapeGateData LastGateData;
	[NonSerialized]
	public Gate FinishingLine;
	public List<Gate> Gates = new List<Gate>();
	public List<Gate> PolkaGates = new List<Gate>();
	public List<Gate> GreenGates = new List<Gate>();

	// the parents of the scenery
	public GameObject RoadParent;
	public GameObject FirstPlaneParent;
	public GameObject BackgroundParent;
	public GameObject BackgroundSkyParent;

	// the sprite collections of the environment
	public tk2dSpriteCollectionData GenericSpriteCollectionData;
	public tk2dSpriteCollectionData SpriteCollectionData;
	public tk2dSpriteCollectionData BGSpriteCollectionData;
	public int SpriteCollectionDataId;
	public int BGSpriteCollectionDataId;

	private static float[] RoadTiltCache = null;

	private List<float> RoadHeights = new List<float>();
	private MapRoadType[] RoadTileTypes = new MapRoadType[0];

	private Dictionary<int, GameObject> RoadElements = new Dictionary<int, GameObject>();
	private Dictionary<int, List<GameObject>> RandomElements = new Dictionary<int, List<GameObject>>();
	private Dictionary<int, List<GameObject>> FirstPlaneElements = new Dictionary<int, List<GameObject>>();

	private float FirstPlaneParentOffsetY;
	private float BackgroundParentOffsetY;
	private float BackgroundSkyParentOffsetY;

	#region Camera

	public float TrackBeginPosition
	{
		get
		{
			return MapHelpers.GetCameraViewInSceneValue() / 2.0f;
		}
	}

	public float TrackEndPosition
	{
		get
		{
			return Mathf.Max(TrackBeginPosition, LengthInSceneValue - MapHelpers.GetCameraViewInSceneValue() / 2.0f);
		}
	}

	#endregion

	#region Building

	public static void LoadRoadTiltCache()
	{
		if (RoadTiltCache == null)
		{
			Array types = Enum.GetValues(typeof(MapRoadType));
			RoadTiltCache = new float[types.Length];
			foreach (MapRoadType type in types)
			{
				float angle = 0.0f;
				switch (type)
				{
					case MapRoadType.LIGHT_ASC:
						angle = LIGHT_SLOPE_ANGLE;
						break;
					case MapRoadType.LIGHT_DESC:
						angle = 360.0f - LIGHT_SLOPE_ANGLE;
						break;
					case MapRoadType.HARD_ASC:
						angle = HARD_SLOPE_ANGLE;
						break;
					case MapRoadType.HARD_DESC:
						angle = 360.0f - HARD_SLOPE_ANGLE;
						break;
				}
				RoadTiltCache[(int)type] = angle;
			}
		}
	}

	public void SetLenghtInTiles(int lengthInTiles)
	{
		LengthInTiles = lengthInTiles;
		RoadHeights.Clear();
		RoadTileTypes = new MapRoadType[lengthInTiles];
	}

	// height in pixels of the road at the beginning of the next tile
	public void AddRoadHeight(float height)
	{
		RoadHeights.Add(height);
	}

	public void SetRoadTileTypes(string[] tmxValues)
	{
		for (int i = 0; i < RoadTileTypes.Length; i++)
		{
			RoadTileTypes[i] = i < tmxValues.Length ? MapRoadType_TMXMapping.GetMapRoadType(tmxValues[i]) : MapRoadType.FLAT;
		}
	}

	public void AddRoadElement(int tile, GameObject element)
	{
		RoadElements[tile] = element;
	}

	public void AddRandomOnRoadElements(int tile, GameObject element)
	{
		AddElement(RandomElements, tile, element);
	}

	public void AddRandomSecondPlaneElements(int tile, GameObject element)
	{
		AddElement(RandomElements, tile, element);
	}

	public void AddRandomLeftSideElements(int tile, GameObject element)
	{
		AddElement(RandomElements, tile, element);
	}

	public void AddRandomRightSideElements(int tile, GameObject element)
	{
		AddElement(RandomElements, tile, element);
	}

	public void AddRandomFirstPlaneElements(int index, GameObject element)
	{
		AddElement(FirstPlaneElements, index, element);
	}

	// clears the road of the random elements of a tile (where a gate stands)
	public void RemoveRandomElement(int tile)
	{
		List<GameObject> elements;
		if (RandomElements.TryGetValue(tile, out elements))
		{
			foreach (GameObject element in elements)
			{
				Destroy(element);
			}
			RandomElements.Remove(tile);
		}
	}

	private static void AddElement(Dictionary<int, List<GameObject>> elements, int tile, GameObject element)
	{
		List<GameObject> tileElements;
		if (!elements.TryGetValue(tile, out tileElements))
		{
			tileElements = new List<GameObject>();
			elements.Add(tile, tileElements);
		}
		tileElements.Add(element);
	}

	public void SetFirstPlaneParentOffsetY(float offsetY)
	{
		FirstPlaneParentOffsetY = offsetY;
	}

	public void SetBackgroundParentOffsetY(float offsetY)
	{
		BackgroundParentOffsetY = offsetY;
	}

	public void SetBackgroundSkyParentOffsetY(float offsetY)
	{
		BackgroundSkyParentOffsetY = offsetY;
	}

	#endregion

	#region Gates

	public void AddGate(Gate gate)
	{
		Gates.Add(gate);

		switch (gate.Data.StaticData.Type)
		{
			case EtapeGateType.GATE_TYPE_INTERMEDIATE_SPRINT:
				GreenGates.Add(gate);
				break;
			case EtapeGateType.GATE_TYPE_POLKA_HC:
			case EtapeGateType.GATE_TYPE_POLKA_1:
			case EtapeGateType.GATE_TYPE_POLKA_2:
			case EtapeGateType.GATE_TYPE_POLKA_3:
			case EtapeGateType.GATE_TYPE_POLKA_4:
				PolkaGates.Add(gate);
				break;
		}

		if (gate.Data.StaticData.IsFinishLine || gate.Data.StaticData.Type == EtapeGateType.GATE_TYPE_FINISH_LINE)
		{
			FinishingLine = gate;
		}
	}

	// a new race on this road: no one has crossed a gate yet
	public void ResetGates()
	{
		EtapeData.Reset();
	}

	// the gate on a tile: the start and restock gates, and the gates of the Gates list (a tutorial that clears the list has none)
	public EtapeGateData GetGate(int tile)
	{
		EtapeGateData gateData;
		if (!EtapeData.EtapeGateDataDictionary.TryGetValue(tile, out gateData))
		{
			return null;
		}

		if (gateData.StaticData.Type == EtapeGateType.GATE_TYPE_START_LINE || gateData.StaticData.Type == EtapeGateType.GATE_TYPE_RESTOCK)
		{
			return gateData;
		}

		foreach (Gate gate in Gates)
		{
			if (gate.Data == gateData)
			{
				return gateData;
			}
		}
		return null;
	}

	public Gate GetNextValidPolkaGate(float x)
	{
		return GetNextValidGate(PolkaGates, GetRoadTile(x));
	}

	public Gate GetNextValidGreenGate(float x)
	{
		return GetNextValidGate(GreenGates, GetRoadTile(x));
	}

	// the nearest gate ahead that still gives points
	private static Gate GetNextValidGate(List<Gate> gates, int tile)
	{
		Gate nextGate = null;
		foreach (Gate gate in gates)
		{
			int gateTile = gate.Data.StaticData.TilePosition;
			if (gateTile >= tile && gate.Data.IsValid() && (nextGate == null || gateTile < nextGate.Data.StaticData.TilePosition))
			{
				nextGate = gate;
			}
		}
		return nextGate;
	}

	// a sprint or a climb close ahead that gives no more points is not worth an effort
	public bool HasInvalidGateAhead(CyclistNPC cyclist)
	{
		int tile = cyclist.GetCurrentTile();
		foreach (Gate gate in Gates)
		{
			int gateTile = gate.Data.StaticData.TilePosition;
			if (gateTile >= tile && gateTile <= tile + INVALID_GATE_LOOKAHEAD_TILES && !gate.IsFinishingLine() && !gate.Data.IsValid())
			{
				return true;
			}
		}
		return false;
	}

	public EtapeMessageStaticData GetMessage(int tile)
	{
		EtapeMessageStaticData message = null;
		if (EtapeData.StaticData.EtapeMessageStaticDataDictionary != null)
		{
			EtapeData.StaticData.EtapeMessageStaticDataDictionary.TryGetValue(tile, out message);
		}
		return message;
	}

	#endregion

	#region Road

	public int GetRoadTile(float x)
	{
		return Mathf.FloorToInt(x / MapHelpers.RoadElementWidthInSceneValues);
	}

	// the road type of a tile, one of FLAT, LIGHT_ASC, LIGHT_DESC, HARD_ASC, HARD_DESC (FLAT off the road)
	public MapRoadType GetRoadType(int tile)
	{
		if (tile < 0 || tile >= RoadTileTypes.Length || (int)RoadTileTypes[tile] > (int)MapRoadType.HARD_DESC)
		{
			return MapRoadType.FLAT;
		}
		return RoadTileTypes[tile];
	}

	// the road type of the average slope of the tiles around a tile
	public MapRoadType GetAverageRoadType(int tile)
	{
		float slope = 0.0f;
		for (int i = tile - AVERAGE_ROAD_TYPE_TILES_AROUND; i <= tile + AVERAGE_ROAD_TYPE_TILES_AROUND; i++)
		{
			switch (GetRoadType(i))
			{
				case MapRoadType.LIGHT_ASC:
					slope += 1.0f;
					break;
				case MapRoadType.HARD_ASC:
					slope += 2.0f;
					break;
				case MapRoadType.LIGHT_DESC:
					slope -= 1.0f;
					break;
				case MapRoadType.HARD_DESC:
					slope -= 2.0f;
					break;
			}
		}
		slope /= AVERAGE_ROAD_TYPE_TILES_AROUND * 2 + 1;

		if (slope >= 1.5f)
		{
			return MapRoadType.HARD_ASC;
		}
		if (slope >= 0.5f)
		{
			return MapRoadType.LIGHT_ASC;
		}
		if (slope <= -1.5f)
		{
			return MapRoadType.HARD_DESC;
		}
		if (slope <= -0.5f)
		{
			return MapRoadType.LIGHT_DESC;
		}
		return MapRoadType.FLAT;
	}

	// height of the road at the beginning of a tile, in scene values
	public float GetRoadTileHeight(int tile)
	{
		return MapHelpers.PixelValueToSceneValue(GetRoadTileHeightInPixels(tile));
	}

	private float GetRoadTileHeightInPixels(int tile)
	{
		if (RoadHeights.Count == 0)
		{
			return 0.0f;
		}
		return RoadHeights[Mathf.Clamp(tile, 0, RoadHeights.Count - 1)];
	}

	// scene y of the road's middle at a scene x, where the road elements stand
	public float GetRoadHeight(float x)
	{
		float tilePosition = x / MapHelpers.RoadElementWidthInSceneValues;
		int tile = Mathf.FloorToInt(tilePosition);
		float heightBegin = GetRoadTileHeightInPixels(tile);
		float heightEnd = GetRoadTileHeightInPixels(tile + 1);
		float height = heightBegin + (heightEnd - heightBegin) * Mathf.Clamp01(tilePosition - tile);
		return MapHelpers.PixelCoordToSceneCoord(-height + MapBuilder.ROAD_ELEMENT_HEIGHT * 0.75f);
	}

	// angle of the road at a scene x, in degrees (descents above 180)
	public float GetRoadTilt(float x)
	{
		LoadRoadTiltCache();
		return RoadTiltCache[(int)GetRoadType(GetRoadTile(x))];
	}

	// vertical offset of a lane (0 - 15) from the road's middle
	public float GetLaneOffsetPosition(int lane)
	{
		return (Mathf.Clamp(lane, 0, ROAD_LANES_COUNT - 1) - (ROAD_LANES_COUNT - 1) / 2.0f) * ROAD_LANE_HEIGHT;
	}

	#endregion

	#region Distances

	// scene distance from the start to the beginning of a tile
	public float GetTileDistance(int tile)
	{
		return tile * MapHelpers.RoadElementWidthInSceneValues;
	}

	public float SceneDistanceInKmOrMiles(float sceneDistance)
	{
		if (LengthInSceneValue <= 0.0f)
		{
			return 0.0f;
		}
		return Helpers.KilometersInMilesIfNecessary(sceneDistance / LengthInSceneValue * EtapeData.StaticData.DistanceKM);
	}

	// a rider's velocity as km/h or mph of the race: he advances half his velocity per second of play (Cyclist.UpdatePhysics)
	// and the race's clock runs TimeFakingMultiplicator times faster than play
	public float SceneVelocityInKmOrMiles(float velocity)
	{
		float timeFaking = EtapeData.StaticData.TimeFakingMultiplicator > 0.0f ? EtapeData.StaticData.TimeFakingMultiplicator : 1.0f;
		return SceneDistanceInKmOrMiles(velocity / 2.0f) * 3600.0f / timeFaking;
	}

	#endregion
}
