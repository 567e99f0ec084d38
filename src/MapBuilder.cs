/*
 * Builds a scrolling road scene from a stage's data. CreateMap instantiates the map prefab, picks
 * sprite collections from the environment type and reads the road tile row from a TMX file in
 * Resources, then adds gates, background, sky and foreground scenery. The row first passes through
 * RemoveRoadPeaks, which flattens clashing slope tiles. LoadRoadElements then walks it tile by
 * tile, tracking a running height and building one tiled sprite per slope tile or per run of flat
 * tiles, while flat tiles get random scenery drawn from Unity's global Random, reseeded with the
 * map length. Gates come after the road because they read the stored tile heights and types and
 * clear nearby scenery.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;

public static class MapBuilder
{
	/// <summary>
	/// Used as z coordinates, so the layers stack in field order from the sky at 130000 down to
	/// first-plane scenery at 900, with cyclists between the left-side and right-side scenery.
	/// </summary>
	public const float MAP_LAYER_ORDER_BACKGROUND_SKY = 130000;
	public const float MAP_LAYER_ORDER_BACKGROUND = 129000;
	public const float MAP_LAYER_ORDER_ROAD = 125000;
	public const float MAP_LAYER_ORDER_RANDOM_ELEMENTS_SECOND_PLANE = 124000;
	public const float MAP_LAYER_ORDER_RANDOM_ELEMENTS_ON_LEFT_SIDE = 123000;
	public const float MAP_LAYER_ORDER_CYCLISTS = 2000;
	public const float MAP_LAYER_ORDER_RANDOM_ELEMENTS_ON_RIGHT_SIDE = 1000;
	public const float MAP_LAYER_ORDER_RANDOM_ELEMENTS_FIRST_PLANE = 900;

	/// <summary>
	/// Pixel size of one road tile: x positions step by -256 pixels per tile, and the road's
	/// vertical baseline is 0.75 * 1024 = 768 pixels minus the running height.
	/// </summary>
	public const int ROAD_ELEMENT_WIDTH = 256;
	public const int ROAD_ELEMENT_HEIGHT = 1024;
	public const int BACKGROUND_HEIGHT = 637;
	public const int BACKGROUND_SKY_HEIGHT = 217;
			
	/// <summary>
	/// Each of these arrays has seven entries indexed by SpriteCollectionDataId - 1, so that id
	/// must be 1 to 7. A count N means sprites named prefix1 to prefixN are picked from at random;
	/// 0 disables that kind of scenery.
	/// </summary>
	public static int[] RANDOM_SECOND_PLANE_ELEMENT_COUNT =  		    		new int[]   { 4 ,4 ,4 ,2, 2, 4, 3	}; 
	public static int[] RANDOM_LEFT_SIDE_ELEMENTS_COUNT =  		        		new int[]   { 0 ,0 ,0 ,1, 1, 0, 1	}; 
	public static int[] RANDOM_ON_ROAD_ELEMENT_COUNT =   			    		new int[]   { 6 ,6 ,6 ,0, 0, 6, 0	}; 
	public static int[] RANDOM_RIGHT_SIDE_ELEMENTS_COUNT =  		    		new int[]   { 0 ,0 ,0 ,1, 1, 0, 1	}; 
	public static int[] RANDOM_FIRST_PLANE_ELEMENT_COUNT =  		    		new int[]   { 2, 2, 2, 2, 2, 2, 2	};
	/// <summary>
	/// Chance per flat tile (for the first plane, per candidate slot) that an element of that kind
	/// is placed, compared against Random.Range(0, 1).
	/// </summary>
	public static float[] RANDOM_SECOND_PLANE_ELEMENT_PROBABILITY =			    new float[] { .2f, .2f, .2f, .2f, .2f, .2f, .2f};
	public static float[] RANDOM_LEFT_SIDE_ELEMENTS_PROBABILITY = 			    new float[] { .2f, .2f, .2f, .2f, .2f, .2f, .2f};
	public static float[] RANDOM_ON_ROAD_ELEMENT_PROBABILITY = 		    		new float[] { .2f, .2f, .2f, .2f, .2f, .2f, .2f};
	public static float[] RANDOM_RIGHT_SIDE_ELEMENTS_PROBABILITY = 			    new float[] { .2f, .2f, .2f, .2f, .2f, .2f, .2f};
	public static float[] RANDOM_FIRST_PLANE_ELEMENT_PROBABILITY = 			    new float[] { .02f, .02f, .02f, .02f, .02f, .02f, .02f};

	/// <summary>
	/// Returns the Map component of the new prefab instance. The stage's map file must exist under
	/// Resources/Data/Maps, since its text is read directly.
	/// </summary>
	public static Map CreateMap(EtapeData etapeData, GameObject mapPrefab)
	{
		// generate dummy map
		GameObject mapGO = (GameObject) GameObject.Instantiate(mapPrefab);
		Map map = mapGO.GetComponent<Map>();
		map.EtapeData = etapeData;

		// load sprite collection and textures
		int environmentType = map.EtapeData.StaticData.EnvironmentType;
		// Types 3 and 6 share road sprites with type 1, and 5 and 7 share them with type 4. The
		// background uses a different mapping below: type 6, for example, takes road sprites from
		// collection 1 but its background from collection 3.
		if(map.EtapeData.StaticData.EnvironmentType == 3) environmentType = 1;
		if(map.EtapeData.StaticData.EnvironmentType == 5) environmentType = 4;
		if(map.EtapeData.StaticData.EnvironmentType == 6) environmentType = 1;
		if(map.EtapeData.StaticData.EnvironmentType == 7) environmentType = 4;

		int environmentBGType = map.EtapeData.StaticData.EnvironmentType;
		if(map.EtapeData.StaticData.EnvironmentType == 5) environmentBGType = 4;
		if(map.EtapeData.StaticData.EnvironmentType == 6) environmentBGType = 3;
		if(map.EtapeData.StaticData.EnvironmentType == 7) environmentBGType = 6;

		map.GenericSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>( "EnvironmentGenericSpriteCollection");

		// SpriteCollectionDataId holds the remapped type. Later it indexes the scenery arrays and
		// selects slope heights in GetRoadJumpValue.
		map.SpriteCollectionDataId = environmentType;
		map.SpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("EnvironmentType"+environmentType+"SpriteCollection");

		map.BGSpriteCollectionDataId = environmentType;
		map.BGSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("EnvironmentType"+ environmentBGType +"BGSpriteCollection");

		// load tmx file and parse elements
		TextAsset xml = (UnityEngine.TextAsset)Resources.Load("Data/Maps/"+map.EtapeData.StaticData.MapFileName);
		// Only the "layer" and "data" elements are used. TMX nests data inside layer, so the tile
		// count is set before LoadRoadElements needs it.
		StringReader xmlOutput = new System.IO.StringReader(xml.text);
		using (XmlReader reader = XmlReader.Create(xmlOutput))
		{
			while (reader.Read())
			{ 
				if (reader.IsStartElement())
				{ 
					switch (reader.Name)
					{
						case "layer" :
							// The layer's width attribute is the tile count, and the scene length
							// is that count times one tile's scene width.
							reader.MoveToAttribute("width");
							map.SetLenghtInTiles(int.Parse(reader.Value));
							map.LengthInSceneValue = MapHelpers.RoadElementWidthInSceneValues * map.LengthInTiles;
						break;
						case "data" :
							// Moves from the data start tag to its text. The CSV text opens with a
							// line break, so the first ReadLine consumes that empty remainder and
							// the second returns the tile row. Only that one line is read, so only
							// the first row of the layer becomes road.
							reader.Read();
							StringReader roadElements = new System.IO.StringReader(reader.Value);
							roadElements.ReadLine();
							string[] roadElement = roadElements.ReadLine().Split(',');
							map = LoadRoadElements(map, roadElement);
						break;
						// Object groups are recognised but ignored.
						case "objectgroup" :
						break;
					}	
				}
			}
			reader.Close();
		}
		
		// add resolution depended stuff
		foreach(EtapeGateData g in map.EtapeData.EtapeGateDataDictionary.Values)
		{
			// Gates are placed in dictionary enumeration order, so LastGateData ends as the last
			// one enumerated.
			map = AddGate(map, g);
			map.LastGateData = g;
		}
		// These steps need only the length and collections. The first-plane draws happen after
		// LoadRoadElements has restored the global Random seed, so they are not tied to the map
		// length.
		map = AddBackground(map);
		map = AddBackgroundSky(map);
		map = AddFirstPlaneRandomElements(map);

		return map;
	}

	/// <summary>
	/// Walks the tile row once, keeping currentHeight as the running road height in pixels, and
	/// returns the map it was given.
	/// </summary>
	private static Map LoadRoadElements(Map map, string[] trackStrings)
	{
		int mapLenght = map.LengthInTiles;
		int currentTile = 0;
		float currentHeight = 0;

		// Peaks are flattened first, so every type and lookahead below sees the cleaned row.
		trackStrings = RemoveRoadPeaks(trackStrings, map, mapLenght);

		// The global seed is saved, set to the tile count and restored after the loop. Adding or
		// removing any Random call in this loop, AddRandomElements or AddRandomFanSign shifts
		// every later draw for the map.
		int refreshableTileSeed = UnityEngine.Random.seed;
		UnityEngine.Random.seed = map.LengthInTiles; // this is for randomized map overview where seed is length in tiles

		bool isSpecialPartActive = false;
		bool fanSignLocked = false;

		int emptyFromTile = 0;

		for (int i = 0 ; i < trackStrings.Length && i < mapLenght ; i++) 
		{
			MapRoadType type = MapRoadType_TMXMapping.GetMapRoadType(trackStrings[i]);
			// The last processed tile is treated as followed by FLAT, so a slope running to the
			// end gets its END form.
			MapRoadType nextType = (i < trackStrings.Length-1 && i < mapLenght - 1)? MapRoadType_TMXMapping.GetMapRoadType(trackStrings[i+1]) : MapRoadType.FLAT;

			type = MapBuilder.CheckHillsBeginingsAndEndings(type, nextType);

			// One height is recorded per tile, before that tile's own jump, so the stored value is
			// the height where the tile starts.
			map.AddRoadHeight(currentHeight);

			// While a brick-road section is open, every tile is forced to the plain brick road
			// type. This overrides slopes, whose height jumps then become 0.
			if(isSpecialPartActive) type = MapRoadType.SPECIAL_FLAT_BRICKROAD;

			// A "3" tile toggles the section: the first one becomes the beginning piece and the
			// next one the ending piece.
			if(trackStrings[i].Equals("3"))
			{
				type = isSpecialPartActive ? MapRoadType.SPECIAL_FLAT_BRICKROAD_ENDING : MapRoadType.SPECIAL_FLAT_BRICKROAD_BEGINING;
				isSpecialPartActive = !isSpecialPartActive;
			}

			// Flat tiles other than the last processed one are not drawn here. They are only
			// counted into emptyFromTile and given scenery. Excluding the last index makes sure a
			// pending run is flushed before the loop ends.
			if(type == MapRoadType.FLAT && (i != trackStrings.Length-1 && i != mapLenght - 1))
			{
				emptyFromTile++;
				map = AddRandomElements(map, currentTile, currentHeight);
			}
			else
			{
				if(emptyFromTile > 0)
				{
					// optimization
					map = AddRoadElement(map, MapRoadType.FLAT, (currentTile -1 ), currentHeight, emptyFromTile);
					emptyFromTile = 0;
				}

				// Descending jumps are negative and are applied before placing; ascending ones are
				// applied after. Each slope sprite therefore sits at the smaller of its two end
				// heights: a HARD_ASC tile in collection 1 is placed at height h and leaves h +
				// 115.2.
				if(MapBuilder.IsTileDescending(type))
				{
					currentHeight += GetRoadJumpValue(type, map.SpriteCollectionDataId);
				}

				map = AddRoadElement(map, type, currentTile, currentHeight);

				if(!MapBuilder.IsTileDescending(type))
				{
					currentHeight += GetRoadJumpValue(type, map.SpriteCollectionDataId);
				}

				// After a fan-sign attempt, the next non-flat tile only clears the lock, so
				// back-to-back HARD_ASC tiles get an attempt every other tile. Only plain HARD_ASC
				// qualifies, not its BEGIN or END forms, and only outside the tutorial and for
				// collections 1 to 3. The lock is set even when the 40% roll in AddRandomFanSign
				// places nothing.
				if(fanSignLocked) 
				{
					fanSignLocked = false;
				}
				else if( (!GameplayController.Instance.IsTutorial) && type == MapRoadType.HARD_ASC) 
				{
					if(map.SpriteCollectionDataId == 1 || map.SpriteCollectionDataId == 2 || map.SpriteCollectionDataId == 3)
					{
							if(!fanSignLocked)
							{
								map = AddRandomFanSign(map, currentTile, currentHeight);
								fanSignLocked = true;
							}
					}
				}
			}

			currentTile++;
		}

		UnityEngine.Random.seed = refreshableTileSeed;

		return map;
	}

	/// <summary>
	/// Replaces in place, with tmxValues[0], any slope tile whose neighbour is a different one of
	/// the four slope types (light or hard, ascending or descending), then stores the row on the
	/// map. Identical slope neighbours and non-slope neighbours are left alone. Because the array
	/// changes during the loop, prevType reads already replaced values: in HARD_ASC followed by
	/// HARD_DESC, the first is replaced and the second is then judged against that replacement.
	/// </summary>
	private static string[] RemoveRoadPeaks(string[] trackStrings, Map map, int mapTileLenght)
	{
		for (int i = 0 ; i < trackStrings.Length && i < mapTileLenght ; i++) 
		{
			// remove peaks
			MapRoadType type = MapRoadType_TMXMapping.GetMapRoadType(trackStrings[i]);
			MapRoadType prevType = (i> 0)? MapRoadType_TMXMapping.GetMapRoadType(trackStrings[i-1]) : MapRoadType.FLAT;
			MapRoadType nextType = (i<trackStrings.Length-1 && i < mapTileLenght - 1)? MapRoadType_TMXMapping.GetMapRoadType(trackStrings[i+1]) : MapRoadType.FLAT;

			if(type == MapRoadType.HARD_ASC)
			{
				if(nextType == MapRoadType.HARD_DESC || prevType == MapRoadType.HARD_DESC)
				{
					// type keeps its original value after a replacement, so later checks in the
					// same pass still test it, but they can only write the same value again.
					trackStrings[i] = MapRoadType_TMXMapping.tmxValues[0];
				}
			}
			if(type == MapRoadType.HARD_DESC)
			{
				if(nextType == MapRoadType.HARD_ASC || prevType == MapRoadType.HARD_ASC)
				{
					trackStrings[i] = MapRoadType_TMXMapping.tmxValues[0];
				}
			}
			
			if(type == MapRoadType.LIGHT_ASC)
			{
				if(nextType == MapRoadType.LIGHT_DESC || prevType == MapRoadType.LIGHT_DESC)
				{
					trackStrings[i] = MapRoadType_TMXMapping.tmxValues[0];
				}
			}
			
			if(type == MapRoadType.LIGHT_DESC)
			{
				if(nextType == MapRoadType.LIGHT_ASC || prevType == MapRoadType.LIGHT_ASC)
				{
					trackStrings[i] = MapRoadType_TMXMapping.tmxValues[0];
				}
			}
			
			// remove hills close to each other
			if(type == MapRoadType.HARD_ASC)
			{
				if(nextType == MapRoadType.LIGHT_DESC || prevType == MapRoadType.LIGHT_DESC)
				{
					trackStrings[i] = MapRoadType_TMXMapping.tmxValues[0];
				}
			}
			
			if(type == MapRoadType.HARD_DESC)
			{
				if(nextType == MapRoadType.LIGHT_ASC || prevType == MapRoadType.LIGHT_ASC)
				{
					trackStrings[i] = MapRoadType_TMXMapping.tmxValues[0];
				}
			}
			
			if(type == MapRoadType.LIGHT_ASC)
			{
				if(nextType == MapRoadType.HARD_DESC || prevType == MapRoadType.HARD_DESC)
				{
					trackStrings[i] = MapRoadType_TMXMapping.tmxValues[0];
				}
			}
			
			if(type == MapRoadType.LIGHT_DESC)
			{
				if(nextType == MapRoadType.HARD_ASC || prevType == MapRoadType.HARD_ASC)
				{
					trackStrings[i] = MapRoadType_TMXMapping.tmxValues[0];
				}
			}
			
			// remove ascs close to reach other
			if(type == MapRoadType.LIGHT_ASC)
			{
				if(nextType == MapRoadType.HARD_ASC || prevType == MapRoadType.HARD_ASC)
				{
					trackStrings[i] = MapRoadType_TMXMapping.tmxValues[0];
				}
			}
			
			if(type == MapRoadType.LIGHT_DESC)
			{
				if(nextType == MapRoadType.HARD_DESC || prevType == MapRoadType.HARD_DESC)
				{
					trackStrings[i] = MapRoadType_TMXMapping.tmxValues[0];
				}
			}

			// missed destinations
			if(type == MapRoadType.HARD_ASC)
			{
				if(nextType == MapRoadType.LIGHT_ASC || prevType == MapRoadType.LIGHT_ASC)
				{
					trackStrings[i] = MapRoadType_TMXMapping.tmxValues[0];
				}
			}

			if(type == MapRoadType.HARD_DESC)
			{
				if(nextType == MapRoadType.LIGHT_DESC || prevType == MapRoadType.LIGHT_DESC)
				{
					trackStrings[i] = MapRoadType_TMXMapping.tmxValues[0];
				}
			}
		}

		// The strings stored here are the cleaned row. The BEGIN/END and brick-road forms chosen
		// in LoadRoadElements are never written back into them.
		map.SetRoadTileTypes(trackStrings);

		return trackStrings;
	}

	// random fan signs
	public static int RANDOM_ON_ROAD_FAN_SIGNS_COUNT = 7;
	public static float RANDOM_ON_ROAD_FAN_SIGNS_PROBABILITY = .4f;

	/// <summary>
	/// Turns the flat tile just before a slope into that slope's BEGIN piece, and a plain slope
	/// tile just before a flat tile into its END piece. The two blocks never both change one tile,
	/// because the first only alters FLAT and the second only plain slopes. For example, FLAT,
	/// HARD_ASC, HARD_ASC, FLAT becomes HARD_ASC_BEGIN, HARD_ASC, HARD_ASC_END, FLAT.
	/// </summary>
	private static MapRoadType CheckHillsBeginingsAndEndings(MapRoadType type, MapRoadType nextType)
	{
		if(type == MapRoadType.FLAT)
		{
			type = nextType == MapRoadType.LIGHT_ASC  ? MapRoadType.LIGHT_ASC_BEGIN : type;
			type = nextType == MapRoadType.LIGHT_DESC ? MapRoadType.LIGHT_DESC_BEGIN : type;
			type = nextType == MapRoadType.HARD_ASC   ? MapRoadType.HARD_ASC_BEGIN : type;
			type = nextType == MapRoadType.HARD_DESC  ? MapRoadType.HARD_DESC_BEGIN : type;
		}
		if(nextType == MapRoadType.FLAT)
		{
			type = type == MapRoadType.LIGHT_ASC  ? MapRoadType.LIGHT_ASC_END : type;
			type = type == MapRoadType.LIGHT_DESC ? MapRoadType.LIGHT_DESC_END : type;
			type = type == MapRoadType.HARD_ASC   ? MapRoadType.HARD_ASC_END : type;
			type = type == MapRoadType.HARD_DESC  ? MapRoadType.HARD_DESC_END : type;
		}
		return type;
	}
	
	/// <summary>
	/// Covers the plain, BEGIN and END forms of both descents. LoadRoadElements uses it to order
	/// the height jump, and AddRoadElement uses it to mirror the sprite.
	/// </summary>
	public static bool IsTileDescending(MapRoadType type)
	{
		if(type == MapRoadType.HARD_DESC || type == MapRoadType.HARD_DESC_BEGIN || type == MapRoadType.HARD_DESC_END ||
		   type == MapRoadType.LIGHT_DESC || type == MapRoadType.LIGHT_DESC_BEGIN || type == MapRoadType.LIGHT_DESC_END) {
						return true;
				}
		return false;
	}
	
	/// <summary>
	/// Counterpart of IsTileDescending for the ascending forms.
	/// </summary>
	public static bool IsTileAscending(MapRoadType type)
	{
		if (type == MapRoadType.HARD_ASC || type == MapRoadType.HARD_ASC_BEGIN || type == MapRoadType.HARD_ASC_END || 
			type == MapRoadType.LIGHT_ASC || type == MapRoadType.LIGHT_ASC_BEGIN || type == MapRoadType.LIGHT_ASC_END) 
		{
						return true;
				}
		return false;
	}

	/// <summary>
	/// Creates a road tile under RoadParent with a road background child and registers it on the
	/// map under currentTile. With optimized = n &gt; 0, it draws a run of n flat tiles ending at
	/// currentTile as one sprite n tiles wide.
	/// </summary>
	private static Map AddRoadElement(Map map, MapRoadType type, int currentTile, float currentHeight, int optimized = 0)
	{
		GameObject go = new GameObject();

		go.name = (currentTile-optimized).ToString();
		go.transform.parent = map.RoadParent.transform;
		// x is -256 pixels per tile plus, for a run, 128 * n - 128, which moves the centre to the
		// middle of the run: tile 4 with n = 3 gives -1024 + 256 = -768, the centre of tile 3. y
		// is 768 minus the running height.
		go.transform.localPosition = new Vector3(MapHelpers.PixelCoordToSceneCoord((-ROAD_ELEMENT_WIDTH * currentTile) + (optimized > 0? (((float)ROAD_ELEMENT_WIDTH * (float)optimized) / 2f - 128f) : 0f)), MapHelpers.PixelCoordToSceneCoord(-currentHeight + (float)ROAD_ELEMENT_HEIGHT*0.75f), MapBuilder.MAP_LAYER_ORDER_ROAD);
		if(type == MapRoadType.SPECIAL_FLAT_BRICKROAD)
		{
			go.transform.localPosition -= new Vector3(0,0.078f,0);
		}

		tk2dTiledSprite sprite = go.AddComponent<tk2dTiledSprite>();
		// Anchor and size are set only when the sprite name exists in the collection, but the
		// background copies sprite.dimensions either way.
		if(sprite.SetSprite(map.SpriteCollectionData, GetRoadSpriteName(type)))
		{
			sprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			sprite.dimensions = new Vector2((float)ROAD_ELEMENT_WIDTH * (optimized > 0 ? optimized : 1), ROAD_ELEMENT_HEIGHT);
		}

		// adding background of road

		GameObject goBG = new GameObject();

		goBG.transform.parent = go.transform;
		goBG.transform.position = new Vector3(0,0,0);
		// The background child is offset by -512 pixels in y and one unit in z in local space, and
		// it shares the tile's width.
		goBG.transform.localPosition = new Vector3(0,MapHelpers.PixelValueToSceneValue(-ROAD_ELEMENT_HEIGHT * 0.5f) , 1);

		tk2dTiledSprite bgSprite = goBG.AddComponent<tk2dTiledSprite>();
		bgSprite.SetSprite(map.SpriteCollectionData, "roadBg");
		bgSprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		bgSprite.dimensions = sprite.dimensions;
		// end of adding background of road

		sprite.gameObject.transform.localScale = new Vector3( MapBuilder.IsTileDescending(type) ? -sprite.gameObject.transform.localScale.x : sprite.gameObject.transform.localScale.x , sprite.gameObject.transform.localScale.y, sprite.gameObject.transform.localScale.z);	
		// Descending tiles were flipped on x just above so they reuse the ascending art, and the
		// background child flips with its parent. In non-HD quality, single tiles are widened by
		// 2%, but runs are not.
		if(!Controller.Instance.QualityHD && optimized <= 0)
			sprite.gameObject.transform.localScale = new Vector3( sprite.gameObject.transform.localScale.x * 1.02f , sprite.gameObject.transform.localScale.y, sprite.gameObject.transform.localScale.z);	

		// A run is stored under the last tile of the run.
		map.AddRoadElement(currentTile, go); // for future references

		return map;
	}

	/// <summary>
	/// The sign index is drawn before the 40% roll, so every call consumes at least two Random
	/// values, and two more when a sign is placed.
	/// </summary>
	private static Map AddRandomFanSign(Map map, int currentTile, float currentHeight)
	{
		int fanIndex = UnityEngine.Random.Range(1, RANDOM_ON_ROAD_FAN_SIGNS_COUNT+1);
		if(UnityEngine.Random.Range(0.0f, 1.0f) < RANDOM_ON_ROAD_FAN_SIGNS_PROBABILITY)
		{
			tk2dSprite sprite = AddRandomElement(map, currentTile);
			sprite.SetSprite(map.GenericSpriteCollectionData, "onRoadFanSigns" + fanIndex);
			map.AddRandomOnRoadElements(currentTile, sprite.gameObject);
			
			// add element on left or on right side of the road
			bool isLeftSideElement = UnityEngine.Random.Range(0,2) > 0;
			// The sign sits on the road tile, offset 128 pixels to one side at random, in the
			// left-side layer. It is then rotated 24.3 degrees, shifted by -0.7 scene units in y
			// and scaled between 0.5 and 1.
			sprite.transform.localPosition = new Vector3(MapHelpers.PixelCoordToSceneCoord(-ROAD_ELEMENT_WIDTH * currentTile), MapHelpers.PixelCoordToSceneCoord(-currentHeight + (float)ROAD_ELEMENT_HEIGHT*0.75f + 128f * (isLeftSideElement ? -1 : 1)), MapBuilder.MAP_LAYER_ORDER_RANDOM_ELEMENTS_ON_LEFT_SIDE);
			
			// transform to needed position
			sprite.gameObject.transform.localEulerAngles = new Vector3(0, 0, 24.3f);
			sprite.gameObject.transform.localPosition -= new Vector3(0, 0.7f,0);
			
			// add randomized scale
			float scale = UnityEngine.Random.Range(.5f, 1f);
			sprite.gameObject.transform.localScale = new Vector3(scale,scale,1);
		}

		return map;
	}

	/// <summary>
	/// For one flat tile, rolls for four scenery kinds in a fixed order: second plane, left side,
	/// on road, right side. The number of Random draws differs by branch, which matters because
	/// these draws run under the length seed.
	/// </summary>
	private static Map AddRandomElements(Map map, int currentTile, float currentHeight)
	{
		// Each count is also the exclusive upper bound of the variant pick: with count 4, Range(0,
		// 4) gives 0 to 3, so the sprite name ends in 1 to 4.
		int secondPlaneIndex = MapBuilder.RANDOM_SECOND_PLANE_ELEMENT_COUNT[map.SpriteCollectionDataId-1];
		int leftSideIndex = MapBuilder.RANDOM_LEFT_SIDE_ELEMENTS_COUNT[map.SpriteCollectionDataId-1];
		int onRoadIndex = MapBuilder.RANDOM_ON_ROAD_ELEMENT_COUNT[map.SpriteCollectionDataId-1];
		int rightSideIndex = MapBuilder.RANDOM_RIGHT_SIDE_ELEMENTS_COUNT[map.SpriteCollectionDataId-1];
		
		float secondPlaneProbability = MapBuilder.RANDOM_SECOND_PLANE_ELEMENT_PROBABILITY[map.SpriteCollectionDataId-1];
		float leftSideProbability = MapBuilder.RANDOM_LEFT_SIDE_ELEMENTS_PROBABILITY[map.SpriteCollectionDataId-1];
		float onRoadProbability = MapBuilder.RANDOM_ON_ROAD_ELEMENT_PROBABILITY[map.SpriteCollectionDataId-1];
		float rightSideProbability = MapBuilder.RANDOM_RIGHT_SIDE_ELEMENTS_PROBABILITY[map.SpriteCollectionDataId-1];
		
		// second plane elements
		if(secondPlaneIndex > 0 && UnityEngine.Random.Range(0.0f, 1.0f) < secondPlaneProbability)
		{
			int elementIndex = UnityEngine.Random.Range(0, secondPlaneIndex);
			tk2dSprite sprite = AddRandomElement(map, currentTile);
			sprite.SetSprite(map.SpriteCollectionData, "secondPlane" + (elementIndex+1));
			map.AddRandomSecondPlaneElements(currentTile, sprite.gameObject);
			// Collections 1 and 2 offset second-plane scenery by 262.5641 pixels from the road
			// baseline; all others use 310.30304.
			switch(map.SpriteCollectionDataId)
			{
				case 1:
				case 2:
					sprite.transform.localPosition = new Vector3(MapHelpers.PixelCoordToSceneCoord(-ROAD_ELEMENT_WIDTH * currentTile), MapHelpers.PixelCoordToSceneCoord(-currentHeight + (float)ROAD_ELEMENT_HEIGHT*0.75f - 262.5641f), MapBuilder.MAP_LAYER_ORDER_RANDOM_ELEMENTS_SECOND_PLANE);
					break;
				default:
					sprite.transform.localPosition = new Vector3(MapHelpers.PixelCoordToSceneCoord(-ROAD_ELEMENT_WIDTH * currentTile), MapHelpers.PixelCoordToSceneCoord(-currentHeight + (float)ROAD_ELEMENT_HEIGHT*0.75f - 310.30304f), MapBuilder.MAP_LAYER_ORDER_RANDOM_ELEMENTS_SECOND_PLANE);
					break;
			}
		}
		
		// left side road
		if(leftSideIndex > 0)
		{
			int elementIndex = UnityEngine.Random.Range(0, leftSideIndex);
			// For collections 4, 5 and 7, a left-side element is placed on every flat tile given
			// scenery, always using leftSide1. The variant pick above still consumes a Random
			// value.
			if(map.SpriteCollectionDataId == 4 || map.SpriteCollectionDataId == 5 || map.SpriteCollectionDataId == 7) // polka port and cmg
			{
				leftSideProbability = 1f;
				elementIndex = 0;
			}
			if(UnityEngine.Random.Range(0.0f, 1.0f) < leftSideProbability)
			{
				tk2dSprite sprite = AddRandomElement(map, currentTile);
				sprite.SetSprite(map.SpriteCollectionData, "leftSide" + (elementIndex+1));
				map.AddRandomLeftSideElements(currentTile, sprite.gameObject);
				sprite.transform.localPosition = new Vector3(MapHelpers.PixelCoordToSceneCoord(-ROAD_ELEMENT_WIDTH * currentTile), MapHelpers.PixelCoordToSceneCoord(-currentHeight + (float)ROAD_ELEMENT_HEIGHT*0.75f - 269.4737f), MapBuilder.MAP_LAYER_ORDER_RANDOM_ELEMENTS_ON_LEFT_SIDE);
			}
		}

		// on road elements
		if(onRoadIndex > 0 && UnityEngine.Random.Range(0.0f, 1.0f) < onRoadProbability)
		{
			int elementIndex = UnityEngine.Random.Range(0, onRoadIndex);
			tk2dSprite sprite = AddRandomElement(map, currentTile);
			sprite.SetSprite(map.SpriteCollectionData, "onRoad" + (elementIndex+1));
			map.AddRandomOnRoadElements(currentTile, sprite.gameObject);
			
			// add element on left or on right side of the road
			bool isLeftSideElement = UnityEngine.Random.Range(0,2) > 0;
			// Placed on the road tile, 128 pixels to one side at random, in the left-side layer.
			sprite.transform.localPosition = new Vector3(MapHelpers.PixelCoordToSceneCoord(-ROAD_ELEMENT_WIDTH * currentTile), MapHelpers.PixelCoordToSceneCoord(-currentHeight + (float)ROAD_ELEMENT_HEIGHT*0.75f + 128f * (isLeftSideElement ? -1 : 1)), MapBuilder.MAP_LAYER_ORDER_RANDOM_ELEMENTS_ON_LEFT_SIDE);
		}

		// right side elements
		if(rightSideIndex > 0)
		{
			int elementIndex = UnityEngine.Random.Range(0, rightSideIndex);
			// The roll always happens. For collections 4, 5 and 7, a failed roll is overridden to
			// place rightSide1, so those collections get one on every flat tile given scenery,
			// while a successful roll keeps the random variant.
			bool lockSettings = UnityEngine.Random.Range(0.0f, 1.0f) < rightSideProbability;

			if(!lockSettings) // polka port and cmg
			{
				if(map.SpriteCollectionDataId == 4 || map.SpriteCollectionDataId == 5 || map.SpriteCollectionDataId == 7)
				{
					lockSettings = true;
					elementIndex = 0;
				}
			}
			if(lockSettings)
			{
				tk2dSprite sprite = AddRandomElement(map, currentTile);
				sprite.SetSprite(map.SpriteCollectionData, "rightSide" + (elementIndex+1));
				map.AddRandomRightSideElements(currentTile, sprite.gameObject);

				switch(map.SpriteCollectionDataId)
				{
					case 4 :
					case 5 :// port polki and country mountains gory
						sprite.transform.localPosition = new Vector3(MapHelpers.PixelCoordToSceneCoord(-ROAD_ELEMENT_WIDTH * currentTile), MapHelpers.PixelCoordToSceneCoord(-currentHeight + (float)ROAD_ELEMENT_HEIGHT*0.75f + 204.8f), MapBuilder.MAP_LAYER_ORDER_RANDOM_ELEMENTS_ON_RIGHT_SIDE);
						break;
					default:
						// Other collections place right-side scenery at a fixed y of 1109.3334
						// pixels, independent of road height.
						sprite.transform.localPosition = new Vector3(MapHelpers.PixelCoordToSceneCoord(-ROAD_ELEMENT_WIDTH * currentTile), MapHelpers.PixelCoordToSceneCoord(1109.3334f), MapBuilder.MAP_LAYER_ORDER_RANDOM_ELEMENTS_ON_RIGHT_SIDE);
						break;
				}
			}
		}

		return map;
	}
	/// <summary>
	/// Only creates the object and its tk2dSprite under RoadParent. Callers set the sprite,
	/// register it on the map and position it.
	/// </summary>
	private static tk2dSprite AddRandomElement(Map map, int currentTile)
	{
		GameObject go = new GameObject();
		go.name = "random element";
		go.transform.parent = map.RoadParent.transform;
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		
		return sprite;
	}
	
	private static Map AddFirstPlaneRandomElements(Map map)
	{
		// The candidate count is five times the tile count, and slots 100 to count - 101 each get
		// their own roll. For example, 100 tiles give slots 100 to 399, which is 300 rolls at 2%;
		// 40 tiles or fewer give none.
		int randomCount1 = (int)((Mathf.Abs(-4) + 1) * map.LengthInTiles);
		
		int firstPlaneIndex = MapBuilder.RANDOM_FIRST_PLANE_ELEMENT_COUNT[map.SpriteCollectionDataId-1];
		float firstPlaneProbability = MapBuilder.RANDOM_FIRST_PLANE_ELEMENT_PROBABILITY[map.SpriteCollectionDataId-1];
		
		if(firstPlaneIndex > 0)
		{
			for (int i = 100 ; i < randomCount1 - 100 ; i++)
			{
				if(UnityEngine.Random.Range(0.0f, 1.0f) < firstPlaneProbability)
				{
					int elementIndex = UnityEngine.Random.Range(0, firstPlaneIndex);
					
					GameObject collide = new GameObject();
					collide.name = "random first plane element";
					collide.transform.parent = map.FirstPlaneParent.transform;
					tk2dSprite sprite = collide.AddComponent<tk2dSprite>();	
					// Registered under the slot index, not a road tile index.
					map.AddRandomFirstPlaneElements(i, collide);
					sprite.SetSprite(map.SpriteCollectionData, "firstPlane" + (elementIndex+1));
					// x steps one tile width per slot, so slots reach up to five times the road's
					// length. y is a fixed 1499.428534 pixels.
					collide.transform.localPosition = new Vector3(MapHelpers.PixelCoordToSceneCoord(-ROAD_ELEMENT_WIDTH * i), MapHelpers.PixelCoordToSceneCoord(1499.428534f), MapBuilder.MAP_LAYER_ORDER_RANDOM_ELEMENTS_FIRST_PLANE);
				}
			}
		}

		// The parent is reset to the origin, so its stored offset becomes 0 + 3 = 3.
		map.FirstPlaneParent.transform.localPosition = new Vector3(0,0,0);
		map.SetFirstPlaneParentOffsetY(map.FirstPlaneParent.transform.localPosition.y + 3);

		return map;
	}

	/// <summary>
	/// Places one gate prefab on its tile, skipping NONE and START_LINE types. Restock zones get no
	/// Gate component and are not registered with the map.
	/// </summary>
	private static Map AddGate(Map map, EtapeGateData data)
	{
		int currentTile = data.StaticData.TilePosition;
		EtapeGateType type = data.StaticData.Type;

		if(type != EtapeGateType.GATE_TYPE_NONE && type != EtapeGateType.GATE_TYPE_START_LINE)
		{
			GameObject go = CreateGateObject(map, data, currentTile);

			go.name = ".Gate - " + type.ToString();
			go.transform.parent = map.RoadParent.transform;
			
			if(type != EtapeGateType.GATE_TYPE_RESTOCK)
			{
				Gate gate = go.AddComponent<Gate>();
				gate.Data = data;
				map.AddGate(go.GetComponent<Gate>());
			}

			// The stored road height is converted back to pixels and used like the running height
			// in LoadRoadElements. x is shifted 64 pixels from the tile's position.
			float height = MapHelpers.SceneValueToPixelValue(map.GetRoadTileHeight(currentTile));
			go.transform.localPosition = new Vector3(MapHelpers.PixelCoordToSceneCoord(-ROAD_ELEMENT_WIDTH * currentTile + 64), MapHelpers.PixelCoordToSceneCoord(-height + (float)ROAD_ELEMENT_HEIGHT*0.75f), 0);

			// clear road
			for (int i = currentTile-6 ; i < currentTile+2 ; i++)
			{
				// Random scenery is removed from the six tiles before the gate through the one
				// after it: gate tile 50 clears tiles 44 to 51.
				map.RemoveRandomElement(i);
			}	
		}

		return map;
	}

	/// <summary>
	/// Chooses the prefab variant from the slope on the approach. The type of tile currentTile - 1
	/// is used only when tiles currentTile - 1 to currentTile - 5 all share it; otherwise FLAT is
	/// used. Only plain HARD_ASC and LIGHT_ASC pick slope variants, and every other type gets the
	/// flat prefab.
	/// </summary>
	private static GameObject CreateGateObject(Map map, EtapeGateData data, int currentTile)
	{
		MapRoadType roadType = map.GetRoadType(currentTile - 1);
		if(roadType != map.GetRoadType(currentTile -2) || 
				roadType != map.GetRoadType(currentTile -3) || 
				roadType != map.GetRoadType(currentTile -4) || 
				roadType != map.GetRoadType(currentTile -5)) { roadType = MapRoadType.FLAT; }
		
		// A finish-line flag overrides the stored gate type.
		EtapeGateType gateType = (data.StaticData.IsFinishLine) ? EtapeGateType.GATE_TYPE_FINISH_LINE : data.StaticData.Type; 
						
		switch(gateType)
		{
			case EtapeGateType.GATE_TYPE_FINISH_LINE:
				if(roadType == MapRoadType.HARD_ASC)
				{
					return (GameObject)GameObject.Instantiate(GameplayController.Instance.TrackGateHardAscFinishPrefab); 
				}
				else if(roadType == MapRoadType.LIGHT_ASC)
				{
					return (GameObject)GameObject.Instantiate(GameplayController.Instance.TrackGateLightAscFinishPrefab); 
				}
				return (GameObject)GameObject.Instantiate(GameplayController.Instance.TrackGateFinishPrefab); 
			
			case EtapeGateType.GATE_TYPE_INTERMEDIATE_SPRINT:
				if(roadType == MapRoadType.HARD_ASC)
				{
					return (GameObject)GameObject.Instantiate(GameplayController.Instance.TrackGateHardAscIntermediateSprintPrefab); 
				}
				else if(roadType == MapRoadType.LIGHT_ASC)
				{
					return (GameObject)GameObject.Instantiate(GameplayController.Instance.TrackGateLightAscIntermediateSprintPrefab); 
				}
				return (GameObject)GameObject.Instantiate(GameplayController.Instance.TrackGateIntermediateSprintPrefab); 
	
			case EtapeGateType.GATE_TYPE_POLKA_HC:
			case EtapeGateType.GATE_TYPE_POLKA_1:
			case EtapeGateType.GATE_TYPE_POLKA_2:
			case EtapeGateType.GATE_TYPE_POLKA_3:
			case EtapeGateType.GATE_TYPE_POLKA_4:
			// The listed mountain types and any type not listed use the mountain prefabs.
			default:
				if(roadType == MapRoadType.HARD_ASC)
				{
					return (GameObject)GameObject.Instantiate(GameplayController.Instance.TrackGateHardAscMountainPrefab); 
				}
				else if(roadType == MapRoadType.LIGHT_ASC)
				{
					return (GameObject)GameObject.Instantiate(GameplayController.Instance.TrackGateLightAscMountainPrefab); 
				}
				return (GameObject)GameObject.Instantiate(GameplayController.Instance.TrackGateMountainPrefab); 

			// Restock has its own case, so the default above does not catch it, and its prefab
			// does not depend on the slope.
			case EtapeGateType.GATE_TYPE_RESTOCK:
				return (GameObject)GameObject.Instantiate(GameplayController.Instance.RestockZonePrefab); 
				
		}
	}

	/// <summary>
	/// Puts one tiled sprite on BackgroundParent, 256 pixels per tile wide and 637 pixels high,
	/// scaled by 1.05, then stores the chosen y as the parent's offset.
	/// </summary>
	private static Map AddBackground(Map map)
	{
		tk2dTiledSprite bg = map.BackgroundParent.AddComponent<tk2dTiledSprite>();
		bg.SetSprite(map.BGSpriteCollectionData, "bg");
		bg.anchor = tk2dBaseSprite.Anchor.UpperCenter;
		bg.dimensions = new Vector2((float)ROAD_ELEMENT_WIDTH * map.LengthInTiles, BACKGROUND_HEIGHT);
		bg.scale = new Vector3(1.05f,1.05f,1);// for shaky camera

		// Switches on BGSpriteCollectionDataId as assigned in CreateMap: 2 uses 54.25 pixels, 4, 5
		// and 7 use 12.055555, and every other id uses 160.74074.
		switch(map.BGSpriteCollectionDataId)
		{
			case 1:
			default:
				map.BackgroundParent.transform.localPosition = new Vector3(0, MapHelpers.PixelCoordToSceneCoord(160.74074f),MAP_LAYER_ORDER_BACKGROUND );
				break;

			case 2://mazury
				map.BackgroundParent.transform.localPosition = new Vector3(0, MapHelpers.PixelCoordToSceneCoord(54.25f),MAP_LAYER_ORDER_BACKGROUND );
				break;

			case 4:
			case 5:
			case 7://polka
				map.BackgroundParent.transform.localPosition = new Vector3(0, MapHelpers.PixelCoordToSceneCoord(12.055555f),MAP_LAYER_ORDER_BACKGROUND );
				break;
		}

		map.SetBackgroundParentOffsetY(map.BackgroundParent.transform.localPosition.y);
		return map;
	}
	
	/// <summary>
	/// Follows the same pattern as AddBackground with the sky sprite, 217 pixels high, at y 0 for
	/// every environment and z two units beyond the background's 129000.
	/// </summary>
	private static Map AddBackgroundSky(Map map)
	{
		tk2dTiledSprite bgSky = map.BackgroundSkyParent.AddComponent<tk2dTiledSprite>();
		bgSky.SetSprite(map.BGSpriteCollectionData, "sky");
		bgSky.anchor = tk2dBaseSprite.Anchor.UpperCenter;
		bgSky.dimensions = new Vector2((float)ROAD_ELEMENT_WIDTH * map.LengthInTiles, BACKGROUND_SKY_HEIGHT);
		bgSky.scale = new Vector3(1.05f,1.05f,1);// for shaky camera

		// common
		map.BackgroundSkyParent.transform.localPosition = new Vector3(0, MapHelpers.PixelCoordToSceneCoord(0f), MAP_LAYER_ORDER_BACKGROUND + 2);
		map.SetBackgroundSkyParentOffsetY(map.BackgroundSkyParent.transform.localPosition.y);

		return map;
	}

	/// <summary>
	/// Descending types reuse the ascending art and are mirrored in AddRoadElement, so their BEGIN
	/// and END pieces swap: a descent's beginning uses the ascent's end sprite, flipped. Types not
	/// listed fall back to "flat".
	/// </summary>
	private static string GetRoadSpriteName(MapRoadType type)
	{
		switch(type)
		{
			case MapRoadType.FLAT:
			default:
				return "flat";
			case MapRoadType.LIGHT_ASC:
				return "small_asc";
			case MapRoadType.LIGHT_DESC:
				return "small_asc";
			case MapRoadType.HARD_ASC:
				return "big_asc";
			case MapRoadType.HARD_DESC:
				return "big_asc";
			case MapRoadType.LIGHT_ASC_BEGIN:
				return "small_asc_begin";
			case MapRoadType.LIGHT_ASC_END:
				return "small_asc_end";
			case MapRoadType.LIGHT_DESC_BEGIN:
				return "small_asc_end";
			case MapRoadType.LIGHT_DESC_END:
				return "small_asc_begin";
			case MapRoadType.HARD_ASC_BEGIN:
				return "big_asc_begin";
			case MapRoadType.HARD_ASC_END:
				return "big_asc_end";
			case MapRoadType.HARD_DESC_BEGIN:
				return "big_asc_end";
			case MapRoadType.HARD_DESC_END:
				return "big_asc_begin";
			case MapRoadType.SPECIAL_FLAT_BRICKROAD:
				return "flat_brickroad";
			case MapRoadType.SPECIAL_FLAT_BRICKROAD_BEGINING:
				return "flat_brickroad_begining";
			case MapRoadType.SPECIAL_FLAT_BRICKROAD_ENDING:
				return "flat_brickroad_ending";
		}
	}

	/// <summary>
	/// Returns the signed height change of one tile in the units of the running height: positive
	/// for ascending forms, negative for descending ones and 0 for flat and brick road.
	/// environmentType is the map's SpriteCollectionDataId.
	/// </summary>
	private static float GetRoadJumpValue(MapRoadType type, int environmentType)
	{
		float val =  0f;
		switch(type)
		{
			case MapRoadType.FLAT:
			default:
				val = 0f;
				break;

			case MapRoadType.LIGHT_ASC:
			case MapRoadType.LIGHT_DESC:
				switch(environmentType)
				{
					case 1:
						val = 23f; break;
					case 2:
						val = 23.1f; break;
					case 3:
						val = 22.9f; break;

					case 4:
					case 5:
					case 7:
						val = 20.2f; break;

					default:
						val = 22f; break;
				}
				// For example, LIGHT_DESC in collection 4 gives -20.2, which doubles to -40.4.
				if(type == MapRoadType.LIGHT_DESC) { val = -val; }
				break;

			case MapRoadType.HARD_ASC:
			case MapRoadType.HARD_DESC:
				switch(environmentType)
				{
					case 3:
						val = 57.8f; break;

					case 4:
					case 5:
					case 7:
						val = 59.5f; break;

					default:
						val = 57.6f; break;
				}
				if(type == MapRoadType.HARD_DESC) { val = -val; }
				break;

			case MapRoadType.LIGHT_ASC_BEGIN:
			// BEGIN of an ascent shares its magnitude with END of a descent, and END of an ascent
			// with BEGIN of a descent. An ascent and a descent with the same number of middle
			// tiles therefore cancel out, returning the road to its start height.
			case MapRoadType.LIGHT_DESC_END:
				switch(environmentType)
				{
					case 1:
						val = 12.4f; break;

					case 3:
						val = 10.1f; break;

					default:
						val = 10.1f; break;
				}
				if(type == MapRoadType.LIGHT_DESC_END) { val = -val; }
				break;

			case MapRoadType.LIGHT_ASC_END:
			case MapRoadType.LIGHT_DESC_BEGIN:
				switch(environmentType)
				{
					case 1:
						val = 5.5f; break;
					
					case 2:
						val = 8.4f; break;
					
					case 3:
						val = 8.9f; break;

					default:
						val = 10.1f; break;
				}
				if(type == MapRoadType.LIGHT_DESC_BEGIN) { val = -val; }
				break;

			case MapRoadType.HARD_ASC_BEGIN:	
			case MapRoadType.HARD_DESC_END:
				switch(environmentType)
				{
					case 1:
						val = 46f; break;

					case 3:
						val = 47f; break;

					default:
						val = 43.5f; break;
				}
				if(type == MapRoadType.HARD_DESC_END) { val = -val; }
				break;

			case MapRoadType.HARD_ASC_END:
			case MapRoadType.HARD_DESC_BEGIN:
				switch(environmentType)
				{
					case 3:
						val = 40f; break;

					default:
						val = 41.5f; break;
				}
				if(type == MapRoadType.HARD_DESC_BEGIN) { val = -val; }
				break;
		}

		// The result is doubled after the sign is set: HARD_ASC_BEGIN in collection 1 gives 46 * 2
		// = 92.
		val *= 2;

		return val;
	}
}
