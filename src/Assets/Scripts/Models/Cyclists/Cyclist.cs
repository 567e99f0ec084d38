/*
 * Simulates one rider in a race: it moves the rider's sprite along the map, picks a lane and an
 * animation, spends energy and changes heartbeat, and records rankings and points at gates. Start
 * finds the child objects, sets up the name label and jersey, then calls Reset and
 * CalculateEnergyAndHeartbeatParameters. Nothing runs until Initialized is set. After that, each
 * external call to UpdateCyclist runs a fixed pipeline: tile lookup, physics, lane, state, gates,
 * consumables, trail, animation, then energy and heartbeat. Per-tile work is tracked with separate
 * PreviousTileFor* counters, so each crossed tile is processed once even when frames skip tiles.
 * Stage results build up in the Virtual* fields, and StageFinished copies them back into data.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Cyclist : MonoBehaviour, AIRival
{
	public Team Team;
	public Group Group;
	/// <summary>
	/// Backing field for the data property, whose setter also copies energy, points and total time
	/// into the Virtual* fields.
	/// </summary>
	private CyclistData _data;
	/// <summary>
	/// Starts at 60 in Reset and is clamped to 60..200 in UpdateEnergyAndHeartbeat. DrinkWater
	/// lowers it by 50.
	/// </summary>
	public float Heartbeat;
	/// <summary>
	/// While true, PlayGateSounds will not start the summit sound again. UpdateCyclist clears it
	/// after summitSoundTimer runs out.
	/// </summary>
	private bool isSummitSoundPlaying;
	private float summitSoundTimer = 3.0f;

	/// <summary>
	/// Only written through VirtualEnergy, whose setter caps it at CurrentStageEnergyLimitLock.
	/// </summary>
	private float _virtualEnergy;

	/// <summary>
	/// Indexed by (int)CyclistActionType. Reset fills indices 1 through TEAM_ATTACK_SUPPORT, so
	/// slot 0 stays null.
	/// </summary>
	public CyclistAction[] PossibleActions = new CyclistAction[System.Enum.GetValues(typeof(CyclistActionType)).Length + 1];// + 1 for NONE action type
 
	// MAIN METHODS
	
	protected virtual void Start () {
		bool isPlayer = this is CyclistPlayer;

		NameLabelsParent = gameObject.transform.FindChild("NameLabel").gameObject;
		NameLabel = NameLabelsParent.transform.FindChild("TextMesh").GetComponent<TextMesh>();
		NameLabelShadow = NameLabelsParent.transform.FindChild("ShadowTextMesh").GetComponent<TextMesh>();
		TextMesh textMeshForShadow = NameLabelShadow;
		// Multiplayer shows the team's stored name, with a "1. " prefix for the team leader.
		// Otherwise the player uses the name saved in player state under the CyclistId, and other
		// riders use the static full name.
		string labelText = 
			GameplayController.Instance.IsMultiplayer ?
				(
					(data.IsLeader() ? "1. " : string.Empty) + 
					Team.data.MultiplayerFacebookName
				) :
				(
					isPlayer ?
						GameDataManager.Instance.PlayerStateData.CyclistNames[data.StaticData.CyclistId]
						:
						data.StaticData.FullName
				);

		NameLabel.text = labelText;
		textMeshForShadow.text = labelText;
		// Color takes components in 0..1, hence the division by 255. The player gets (255,195,0)
		// and everyone else (255,102,0).
		NameLabel.color = isPlayer ? new Color(255.0f/255.0f, 195.0f/255.0f, 0.0f/255.0f, 1.0f) : new Color(255.0f/255.0f, 102.0f/255.0f, 0.0f/255.0f, 1.0f);
		NameLabelsParent.SetActive(isPlayer);

		ImgOutline = gameObject.transform.FindChild("Animation").FindChild("Outline").gameObject;
		// Random.Range with ints excludes the upper bound, so the outline animator starts on frame
		// 0 to 3. Otherwise the outline object is hidden.
		if(Singleton<Controller>.Instance.ShouldOptimizePerformance)
		{
			ImgOutline.GetComponent<tk2dSpriteAnimator>().Play();
			ImgOutline.GetComponent<tk2dSpriteAnimator>().SetFrame(Random.Range(0, 4));
		}
		else
		{
			ImgOutline.SetActive(false);
		}

		SelectionIndicator = gameObject.transform.FindChild("SelectionIndicator").gameObject;
		SelectionIndicator.transform.FindChild("Sprite").GetComponent<Animation>().wrapMode = WrapMode.Loop;
		SelectionIndicator.SetActive(false);
		// If the camera already follows a cyclist backed by the same data object, it is re-pointed
		// at this instance.
		if (GameplayController.Instance.GameCamera.CameraFollowedCyclist.data == data)
			GameplayController.Instance.GameCamera.SetCameraFollowedCyclist(this, true);

		AnimationMain = gameObject.transform.FindChild("Animation").FindChild("Main").GetComponent<CyclistAnimationMain>();
		AnimationJersey = gameObject.transform.FindChild("Animation").FindChild("Jersey").GetComponent<CyclistAnimationJersey>();
		CreateShader();
		PlayAnimation(GameplayController.Instance.IsTimeTrial ? "special_biker" : "common_biker");

		Trail = gameObject.transform.FindChild("Trail").FindChild("Sprite").GetComponent<tk2dSprite>();

		Shadow = gameObject.transform.FindChild("Shadow").FindChild("Sprite").GetComponent<tk2dSprite>();

		Reset();

		CalculateEnergyAndHeartbeatParameters();

		cyclistPointsAquiredAnimation = gameObject.transform.FindChild("PointsAquiredAnimation").GetComponent<CyclistPointsAquiredAnimation>();

		Initialized = true;
	}

	/// <summary>
	/// After the finish line, the rider keeps drifting forward at 5 units per second, scaled by
	/// fast-forward speed. Assigning through Position also recomputes road height, lane offset and
	/// depth.
	/// </summary>
	public virtual void Update ()
	{
		if (Finished)
		{
			Position += (new Vector2(5.0f*Time.deltaTime*GameplayController.Instance.GetFastForwardingSpeed(), 0.0f));
		}
	}
	
	public virtual void LateUpdate () 
	{
	}
	
	/// <summary>
	/// Each call first updates TimeAccumulator, then exits on pause or finish. Gates are evaluated
	/// only on normal (non-fast) updates. Their tile counter does not move during fast updates, so
	/// tiles skipped then are handled on the next normal update.
	/// </summary>
	public virtual void UpdateCyclist(bool fastUpdating = false)
	{
		#region Return Conditions

		if(!Initialized)
		{
			return;
		}

		// TimeAccumulator is zeroed on every normal update and on the first fast update after a
		// normal one. It only grows across consecutive fast updates: for example, three fast
		// frames of 0.02 s leave 0.06.
		if(fastUpdating && !FlagLastUpdateWasFast)
		{
			TimeAccumulator = 0;
		}
		else if(!fastUpdating)
		{
			TimeAccumulator = 0;
		}

		FlagLastUpdateWasFast = fastUpdating;

		TimeAccumulator += Time.deltaTime;

		// This check comes after the accumulator update, so the accumulator still runs while
		// paused or finished.
		if(GameplayController.Instance.IsPaused() || Finished) return;

		#endregion

		#region Calculating
		// Animations advance only while the main renderer is visible on some camera.
		if (AnimationMain != null && AnimationMain.GetComponent<Renderer>() != null &&
			AnimationJersey != null && AnimationJersey.GetComponent<Renderer>() != null)
		{
			AnimationMain.shouldUpdate = AnimationMain.GetComponent<Renderer>().isVisible;
			AnimationJersey.shouldUpdate = AnimationMain.GetComponent<Renderer>().isVisible;
		}

		// Road type lookups are repeated only when the rider enters a new tile. PreviousTile
		// starts at -1, so the first update always fills them.
		CurrentTile = GameplayController.Instance.Map.GetRoadTile(Position.x);
		if(PreviousTile!=CurrentTile)
		{
			PreviousTile = CurrentTile;
			CurrentRoadType = GameplayController.Instance.Map.GetRoadType(CurrentTile);
			CurrentAverageRoadType = GameplayController.Instance.Map.GetAverageRoadType(CurrentTile);
		}


		#endregion

		#region UpdateParameters

		// UpdatePhysics moves Position after CurrentTile has been read, so the gate and energy
		// loops below see the tile from the start of this frame.
		UpdatePhysics(fastUpdating);

		UpdateLanePosition(fastUpdating);

		UpdateState(fastUpdating);

		if(!fastUpdating)
		{
			UpdateGates();
		}

		UpdateConsumableGelAndWater(fastUpdating);

		UpdateTrail(fastUpdating);

		#endregion

		#region UpdateAnimationAndTrail

		UpdateAnimation(fastUpdating);

		UpdateEnergyAndHeartbeat(fastUpdating);

		// Summit sound lock: it counts down 3 seconds of unscaled frame time, then allows the
		// sound again.
		if (isSummitSoundPlaying)
		{
			summitSoundTimer -= Time.deltaTime;
			if (summitSoundTimer <= 0.0f)
			{
				summitSoundTimer = 3.0f;
				isSummitSoundPlaying = false;
			}
		}
		#endregion UpdateAnimationAndTrail
	}

	#region Position

	/// <summary>
	/// Random start value, and the setter flips it on every assignment. Rotation is therefore
	/// recomputed on every other position set, and different riders do it on different frames.
	/// </summary>
	private bool PositionCalculationsCacheValue2 = Random.Range(0, 2) == 0;

	public Vector2 Position
	{
		get
		{
			// Fake riders report FakePosX with y = 0 and ignore the transform.
			if(IsFake)
			{
				return new Vector2(FakePosX, 0.0f);
			}
			return new Vector2(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y);
		}
		set
		{
			// Only value.x is used. The y coordinate is rebuilt from the road height at x plus the
			// lane offset, and z from the lane and AssignedId.
			Map map = GameplayController.Instance.Map;
			float height = map.GetRoadHeight(value.x);
			float laneOffset = map.GetLaneOffsetPosition(RoadLane);
			float previousLaneOffset = map.GetLaneOffsetPosition(PreviousRoadLane);
			// RoadLaneChangeTimer runs from 2 down to 0 after a lane choice. At 2 the offset
			// equals the previous lane, at 0 the target lane. At 1 it is halfway between them.
			float currentLaneOffset = laneOffset + (previousLaneOffset - laneOffset) * RoadLaneChangeTimer / 2.0f;
			height += currentLaneOffset;
			// Depth: the lane offset dominates (10000 per unit) and AssignedId separates riders in
			// the same lane. For example, offset 0.5 and id 3 give 2.5*10000+30 = 25030, and z =
			// 27030.
			float depth = (currentLaneOffset + 2.0f) * 10000.0f + AssignedId * 10.0f;
			gameObject.transform.localPosition = new Vector3(value.x, height, depth + 2000.0f);
			if(PositionCalculationsCacheValue2)
			{
				gameObject.transform.localEulerAngles = new Vector3(0.0f, 0.0f, map.GetRoadTilt(value.x));
			}
			PositionCalculationsCacheValue2 = !PositionCalculationsCacheValue2;
		}
	}

	#endregion Position

	#region Physics

	/// <summary>
	/// Counts down in scaled time. Acceleration is recomputed only when it reaches zero on a normal
	/// update, then reset to 0.3 s.
	/// </summary>
	private float UpdatePhysicsTimer;

	public Vector2 Acceleration;
	public Vector2 Velocity;
	public Vector2 VelocitySlopesInfluence;

	/// <summary>
	/// Indexed by twice the velocity (half-unit steps) and holds v*v*0.0006. Index 40 means v = 20,
	/// giving 0.24.
	/// </summary>
	static float[] PhysicsAirFrictionCache = null;
	/// <summary>
	/// Must run before any UpdatePhysics call, because both caches are indexed directly there. Each
	/// cache is built only while still null.
	/// </summary>
	public static void LoadPhysicsCache()
	{
		LoadPhysicsCacheAirFriction();
		LoadPhysicsCacheTilt();
	}

	public static void LoadPhysicsCacheAirFriction()
	{
		if(PhysicsAirFrictionCache==null)
		{
			// 102 half-steps cover velocities up to 51. UpdatePhysics clamps velocity to 50, which
			// gives index 100 at most.
			int max = 50 * 2 + 2;
			PhysicsAirFrictionCache = new float[max+1];
			for(int tVelocity = 0; tVelocity <= max; tVelocity++)
			{
				float velocity = tVelocity / 2.0f;
				PhysicsAirFrictionCache[tVelocity] = velocity * velocity * 0.0006f;
			}
		}
	}

	/// <summary>
	/// Indexed [twice the velocity][angle slot]. Slots 0 and 5 use angle 0, and UpdatePhysics picks
	/// the slot with (int)CurrentRoadType.
	/// </summary>
	static Vector2[][] PhysicsTiltCache = null;
	public static void LoadPhysicsCacheTilt()
	{
		if(PhysicsTiltCache==null)
		{
			int maxArrayVelocity = 50 * 2 + 2;
			int maxArrayAngle = 5;
			PhysicsTiltCache = new Vector2[maxArrayVelocity+1][];
			for(int arrayVelocity = 0; arrayVelocity <= maxArrayVelocity; arrayVelocity++)
			{
				PhysicsTiltCache[arrayVelocity] = new Vector2[maxArrayAngle+1];
				float velocity = arrayVelocity / 2.0f;

				for(int arrayAngle = 0; arrayAngle <= maxArrayAngle; arrayAngle++)
				{
					float angle = 0.0f;
					if(arrayAngle == 1)
					{
						angle = 10.0f;
					}
					else if(arrayAngle == 2)
					{
						angle = 350.0f;
					}
					else if(arrayAngle == 3)
					{
						angle = 24.2f;
					}
					else if(arrayAngle == 4)
					{
						angle = 335.8f;
					}

					// The angle is doubled before converting to radians. x = v*|cos 2θ| and y =
					// v*|sin 2θ|, with the squares hiding the sign, so slots 1 and 2 hold equal
					// values, as do slots 3 and 4. For example, v = 20 and θ = 10 give (18.79,
					// 6.84).
					float cathetusX = 
						Mathf.Sqrt(Mathf.Pow(velocity,2) - (Mathf.Pow(Mathf.Sin(angle*2*Mathf.PI/180.0f),2)) * (Mathf.Pow(velocity,2)));
					Vector2 result = new Vector2(
						cathetusX,
						Mathf.Sqrt(Mathf.Pow(velocity,2)-Mathf.Pow(cathetusX,2))
					);
					PhysicsTiltCache[arrayVelocity][arrayAngle] = result;
				}
			}
		}
	}

	private void UpdatePhysics(bool fastUpdating)
	{

		// Scaled time drives the acceleration timer and the position step. The velocity
		// integration below uses the raw frame time.
		float deltaTime = Time.deltaTime * GameplayController.Instance.GetFastForwardingSpeed();
		UpdatePhysicsTimer-=deltaTime;
		if(UpdatePhysicsTimer<=0 && !fastUpdating)
		{
			Acceleration = CalculateAcceleration();
			UpdatePhysicsTimer = 0.3f;
		}

		Velocity += Acceleration * Time.deltaTime;
		//Friction
		Velocity = new Vector2(Velocity.x<7.5f ? 7.5f : Velocity.x > 50.0f ? 50.0f : Velocity.x, 0.0f);

		float airFriction = PhysicsAirFrictionCache[(int)(Velocity.x + Velocity.x)];
		if(GameplayController.Instance.IsTimeTrial && !GameplayController.Instance.IsTeamTimeTrial)
		{
			// Only in individual time trials. A skill ratio r in 0..1 scales friction by 1 -
			// 0.7*(2r-1): r = 1 leaves 30%, r = 0.5 leaves it unchanged, r = 0 gives 170%.
			airFriction -= airFriction * 0.7f * ((CyclistData.GetTimeTrialSkillIngame(this) / CyclistData.TimeTrialMaxSkill()) - 0.5f) * 2.0f;
		}

		// Drag is velocity times a v²-based factor, so it grows with the cube of speed.
		Velocity -= new Vector2(Velocity.x * airFriction * Time.deltaTime, 0.0f);

		Velocity = new Vector2(Velocity.x<7.5f ? 7.5f : Velocity.x > 50.0f ? 50.0f : Velocity.x, 0.0f);

		//Tilting
		Vector2 nextVelocity;
		
		Vector2 nextTiltVelocity = PhysicsTiltCache[(int)(Velocity.x + Velocity.x)][(int)CurrentRoadType];

		float cyclistAngle = gameObject.transform.localEulerAngles.z;

		// Unity reports euler z in 0..360, so values above 180 mean a negative tilt. That branch
		// mirrors the cached vector around the current velocity: v = (20,0) with cache
		// (18.79,6.84) gives (21.21,-6.84).
		if (cyclistAngle < 0.0f || cyclistAngle > 180.0f)
		{
			nextVelocity = Velocity + Velocity - nextTiltVelocity;
		}
		else
		{
			nextVelocity = nextTiltVelocity;
		}

		// Smoothing: the value moves 80% of the way to the target when the target x is lower and
		// 40% when it is higher, so slowing down takes effect faster than speeding up.
		VelocitySlopesInfluence = VelocitySlopesInfluence + (nextVelocity - VelocitySlopesInfluence) * (nextVelocity.x - VelocitySlopesInfluence.x < 0.0f ? 0.8f : 0.4f);
		Position += new Vector2(VelocitySlopesInfluence.x/2 * deltaTime, 0.0f);
	}
	#endregion

	#region Lane Change

	/// <summary>
	/// Lane indices run 0..15. Through RoadLane, values of 16 or more are stored as 15 and other
	/// values are stored as given.
	/// </summary>
	public int _roadLane;
	public int PreviousRoadLane;
	float RoadLaneChangeTimer;
	float RoadLaneSlowDownTimer;

	/// <summary>
	/// Both arrays are sized to the 16 lanes.
	/// </summary>
	public int[] BlockedRoadLanes = new int[16];
	public int[] NotMovableOntoRoadLanes = new int[16];

	public int RoadLane
	{
		get
		{
			return _roadLane;
		}
		set
		{
			if(value>=16)
			{
				_roadLane = 15;
			}
			else
			{
				_roadLane = value;
			}
		}
	}

	/// <summary>
	/// Lane logic runs for non-offensive riders and for team attack leaders and supporters. Other
	/// offensive actions keep their lane.
	/// </summary>
	private void UpdateLanePosition(bool fastUpdating)	
	{

		if(!IsOffensive() || State is CyclistTeamAttackState || State is CyclistTeamAttackSupporterState)
		{
			// Offensive riders here (team attack roles) run the change timer five times faster, so
			// their lane move completes in 0.4 s instead of 2.
			RoadLaneChangeTimer-= (IsOffensive() ? 5.0f : 1.0f) * Time.deltaTime * GameplayController.Instance.GetFastForwardingSpeed();
			RoadLaneSlowDownTimer -= Time.deltaTime * GameplayController.Instance.GetFastForwardingSpeed();
	
			if(RoadLaneChangeTimer<=0)
			{
				RoadLaneChangeTimer = 0;
			}
	
			// A new lane is chosen only on normal updates once the timer hits zero. Setting it
			// back to 2 also restarts the Position offset interpolation from the previous lane.
			if(!fastUpdating){
				if(RoadLaneChangeTimer<=0)
				{
					RoadLaneChangeTimer = 2f;
					Vector2 freeLane = MapHelpers.GetFreeTrackLane(this);
					PreviousRoadLane = RoadLane;
	
					// A negative x from GetFreeTrackLane means no lane was found, and the rider
					// stays put.
					RoadLane =  freeLane.x < 0 ? PreviousRoadLane : (int)freeLane.x;
	
					if(RoadLane != PreviousRoadLane)
					{
						Group.UpdateLanesForCyclist(this, PreviousRoadLane, RoadLane);
					}
					// While RoadLaneSlowDownTimer is positive, CalculateAcceleration multiplies
					// acceleration by 0.3. It is skipped when freeLane.y is 0 or the rider is
					// offensive.
					RoadLaneSlowDownTimer = (int)freeLane.y == 0 || IsOffensive() ? 0.0f : 0.3f;
				}
			}
		}

	}

	#endregion

	#region State

	private CyclistState _state;

	/// <summary>
	/// Each update delegates to the current state object, if any.
	/// </summary>
	protected virtual void UpdateState(bool fastUpdating)
	{
		if(State!=null)
		{
			State.UpdateState();
		}
	}

	#endregion

	#region Animation

	/// <summary>
	/// CurrentTileType is a smoothed road type used only to choose animations. It prevents flicker
	/// from single odd tiles.
	/// </summary>
	private MapRoadType PreviousTileType;
	private MapRoadType CurrentTileType;

	private string CurrentAnimation = "common_biker";
	public int AnimationFramerate = 10;
	/// <summary>
	/// Runs once per new tile and never during fast updates. PreviousTileForAnimation is not
	/// advanced then, so the next normal update re-evaluates.
	/// </summary>
	private void UpdateAnimation(bool fastUpdating)
	{
		if(fastUpdating)
		{
			return;
		}

		if(CurrentTile != PreviousTileForAnimation)
		{
			#region TileRoadTypeLogic
			PreviousTileType = CurrentTileType;
			MapRoadType prevTile = GameplayController.Instance.Map.GetRoadType(CurrentTile-1);
			MapRoadType curTile = GameplayController.Instance.Map.GetRoadType(CurrentTile);
			MapRoadType nextTile1 = GameplayController.Instance.Map.GetRoadType(CurrentTile+1);
			MapRoadType nextTile2 = GameplayController.Instance.Map.GetRoadType(CurrentTile+2);
			MapRoadType nextTile3 = GameplayController.Instance.Map.GetRoadType(CurrentTile+3);
			// If the current tile matches the next three, its type is taken. A lone tile that
			// differs from both neighbours uses the average road type. Otherwise the previous type
			// is kept, unless an uphill-style or downhill animation is playing and none of the
			// next four tiles still ascend or descend.
			if(curTile == nextTile1 && curTile == nextTile2 && curTile == nextTile3)
			{
				CurrentTileType = curTile;
			}
			else if(curTile!=prevTile && curTile!=nextTile1)
			{
				CurrentTileType = GetCurrentAverageRoadType();
			}
			else
			{
				if((CurrentAnimation == "acceleration_biker_02" || CurrentAnimation == "fastest_biker" || CurrentAnimation == "acceleration_biker_02") && 
				   !MapBuilder.IsTileAscending(curTile) && !MapBuilder.IsTileAscending(nextTile1) && !MapBuilder.IsTileAscending(nextTile2) && !MapBuilder.IsTileAscending(nextTile3))
				{
					CurrentTileType = curTile;
				}
				else if(CurrentAnimation == "downhill_biker" && 
				        !MapBuilder.IsTileDescending(curTile) && !MapBuilder.IsTileDescending(nextTile1) && !MapBuilder.IsTileDescending(nextTile2) && !MapBuilder.IsTileDescending(nextTile3))
				{
					CurrentTileType = curTile;
				}
				else
				{
					CurrentTileType = PreviousTileType;
				}
			}
			#endregion

			#region DecistionTree

			string animation = "common_biker";
			float animSpeedMod = 1.0f;

			// Priority order: time trial, hard descent (unless sprinting), finish pose, then the
			// per-action switch.
			if(GameplayController.Instance.IsTimeTrial)
			{
				animation = "special_biker";
			}
			else if(CurrentTileType == MapRoadType.HARD_DESC && State.Action != CyclistActionType.SPRINT)
			{
				animation = "downhill_biker";
			}
			else if(!GameplayController.Instance.IsTimeTrial &&
					!GameplayController.Instance.IsTutorial &&
					CurrentTile > GameplayController.Instance.Map.LengthInTiles - 9 &&
					data == GameplayController.Instance.Cyclists[0].data &&
					GameplayController.Instance.Cyclists[1].CurrentTile < CurrentTile - (GameplayController.Instance.Map.LengthInTiles - CurrentTile) / 3)
			{
				animation = "finish_pose_biker";
			}
			else
			{
				// The default label falls through to the RIDE_ALONG case.
				switch(State.Action)
				{
				case CyclistActionType.SLOW_PACE:
					animSpeedMod = 0.8f;
					animation = IsTired() ? "uphill_biker" : "common_biker";
					break;
				default:
				case CyclistActionType.RIDE_ALONG :
					animation = CurrentTileType == MapRoadType.HARD_ASC ? "acceleration_biker_02"
						:IsTired() ?  "uphill_biker" : "common_biker";

					break;
				case CyclistActionType.FAST_PACE :
					animation = MapBuilder.IsTileAscending(CurrentTileType) ?  "acceleration_biker_02"
						:IsTired() ?  "uphill_biker" : "faster_biker";

					break;
				case CyclistActionType.SPRINT :
					animation = MapBuilder.IsTileAscending(CurrentTileType) ?  "acceleration_biker_02"
						:
						"acceleration_biker_01";

					break;
				case CyclistActionType.TEAM_ATTACK :
					animation = IsTired() ? "uphill_biker" : MapBuilder.IsTileAscending(CurrentTileType) ?  "acceleration_biker_02" : "fastest_biker";

					break;
				case CyclistActionType.TEAM_ATTACK_SUPPORT :
					animation = IsTired() ? "uphill_biker" : MapBuilder.IsTileAscending(CurrentTileType) ?  "fastest_biker" : "faster_biker";

					break;
				case CyclistActionType.ATTACK :
					animation = 
						MapBuilder.IsTileAscending(CurrentTileType) ?  "acceleration_biker_02" : "fastest_biker";

					break;
				}

			}
			#endregion

			// The clip is restarted only when the chosen name changes.
			if(!animation.Equals(CurrentAnimation))
			{
				CurrentAnimation = animation;
				PlayAnimation(CurrentAnimation);
			}

			#region AnimationSpeed

			// Frame rate is speed magnitude × 0.75 × modifier × fast-forward speed, truncated. For
			// example, speed 20 at SLOW_PACE (0.8) gives 12 fps.
			AnimationFramerate = (int)(Velocity.magnitude * 0.75f * animSpeedMod * GameplayController.Instance.GetFastForwardingSpeed());
			AnimationMain.SetFrameRate(AnimationFramerate);
			AnimationJersey.SetFrameRate(AnimationFramerate);
			#endregion AnimationSpeed

			PreviousTileForAnimation = CurrentTile;

		}
	}

	#endregion

	#region EnergyAndHeartbeat

	/// <summary>
	/// Fractions taken off per-tile costs (energy and heartbeat) or added to acceleration (speed).
	/// They are filled by CalculateEnergyAndHeartbeatParameters.
	/// </summary>
	float ParamEnergyBikeInfluence;
	float ParamHeartbeatBikeInfluence;
	float ParamSpeedBikeInfluence;

	//cache bike level, even for NPC, don't recache it every frame
	public int BikeCardioCache = 1;
	public int BikeStaminaCache = 1;
	public int BikeSpeedCache = 1;
	public int BikeStrenghtCache = 1;
	/// <summary>
	/// Bike source, in priority order: the global same-bike flag, the player's own bike, the
	/// multiplayer opponent's team levels, then the NPC team default. If none applies, the basic
	/// static bike values are used.
	/// </summary>
	private void CalculateEnergyAndHeartbeatParameters()
	{
		bool isPlayer = this is CyclistPlayer;
		bool isNpc = this is CyclistNPC;
		bool isMultiplayerOpponent = !isPlayer && GameplayController.Instance.IsMultiplayer;

		BikeData bikeData = null;

		//For debug purposes
		if(Globals.ALL_CYCLIST_HAVING_THE_SAME_BIKE)
		{
			bikeData = new BikeData();
			bikeData.AssignDifferentLevels(5);
		}
		else if(isPlayer)
		{
			bikeData = GameDataManager.Instance.PlayerStateData.BikeData;
		}
		else if(isMultiplayerOpponent)
		{
			bikeData = new BikeData();
			bikeData.AssignDifferentLevels(this.Team.data.GetMultiplayerBikeUpgradeLevels());
		}
		else if(isNpc && data.TeamData != null && data.TeamData.StaticData != null)
		{
			bikeData = new BikeData();
			bikeData.AssignDifferentLevels(data.TeamData.StaticData.DefaultBikeUpgrade);
		}

		BikeCardioCache = bikeData != null ? bikeData.Cardio : GameDataManager.Instance.BikeStaticData.BasicBikeCardio;
		BikeSpeedCache = bikeData != null ? bikeData.Speed : GameDataManager.Instance.BikeStaticData.BasicBikeSpeed;
		BikeStaminaCache = bikeData != null ? bikeData.Stamina : GameDataManager.Instance.BikeStaticData.BasicBikeStamina;
		BikeStrenghtCache = bikeData != null ? bikeData.Strenght : GameDataManager.Instance.BikeStaticData.BasicBikeStrenght;
		
		// Up to 0.15 of each tile's energy change, scaled by cardio level against MAX_CARDIO.
		ParamEnergyBikeInfluence = 0.15f * BikeCardioCache / GameDataManager.Instance.BikeStaticData.MAX_CARDIO;
		
		// Up to 0.10, using the average of the cardio and stamina ratios.
		ParamHeartbeatBikeInfluence = 0.10f * (
			(BikeCardioCache / GameDataManager.Instance.BikeStaticData.MAX_CARDIO) + (BikeStaminaCache / GameDataManager.Instance.BikeStaticData.MAX_STAMINA)) / 2.0f;
		
		ParamSpeedBikeInfluence = 0.15f * BikeSpeedCache / GameDataManager.Instance.BikeStaticData.MAX_SPEED;
	}

	/// <summary>
	/// The change is applied once per tile crossed, so energy and heartbeat follow distance, not
	/// time. The loop walks from PreviousTileForEnergyAndHeartbeat up to CurrentTile and stays
	/// inside the map.
	/// </summary>
	private void UpdateEnergyAndHeartbeat(bool fastUpdating)
	{
		if(fastUpdating)
		{
			return;
		}

		for(int i = PreviousTileForEnergyAndHeartbeat; i >= 0 && i < CurrentTile && i < GameplayController.Instance.Map.LengthInTiles; i++ )
		{
			// Individual time trials always use action entry 3. Otherwise the current action
			// selects the entry. The same current road type is used for every tile crossed in this
			// pass.
			CyclistStaticActionData actionData = 
				GameDataManager.Instance.ActionStaticDataArray[GameplayController.Instance.IsTimeTrial && !GameplayController.Instance.IsTeamTimeTrial ? 3 : (int)State.Action];
			
			float EnergyDefaultConsumption = actionData.EnergyDefaultConsumption[(int)GetCurrentRoadType()];
			float HeartbeatDefaultChange = actionData.HeartbeatDefaultChange[(int)GetCurrentRoadType()];

			float EnergyDefaultConsumptionModifiedByGroup = EnergyDefaultConsumption;
			float HeartbeatDefaultConsumptionModifiedByGroup = HeartbeatDefaultChange;

			// Group bonus: negative values (recovery) grow by the bonus and positive values (cost)
			// shrink. With bonus 0.2, a cost of 10 becomes 8 and a recovery of -10 becomes -12.
			EnergyDefaultConsumptionModifiedByGroup *= EnergyDefaultConsumptionModifiedByGroup < 0.0f ? 1.0f + actionData.GetGroupBonus(Group) : 1.0f - actionData.GetGroupBonus(Group);
			HeartbeatDefaultConsumptionModifiedByGroup *= HeartbeatDefaultConsumptionModifiedByGroup < 0.0f ? 1.0f + actionData.GetGroupBonus(Group) : 1.0f - actionData.GetGroupBonus(Group);
			
			float terrainAndCyclistSpecialityBonus = actionData.GetTerrainAndCyclistSpecialityBonus(GetCurrentAverageRoadType(), data.StaticData.Type);
			// A bonus of -900 or below marks an unusable terrain/type pairing and is skipped here.
			// CalculateAcceleration switches to sprint data in the same case.
			if(terrainAndCyclistSpecialityBonus > -900.0f)
			{
				// The sign factor makes this subtract |base|×bonus, so a positive bonus always
				// lowers the value: costs shrink and recoveries deepen.
				EnergyDefaultConsumptionModifiedByGroup -= (EnergyDefaultConsumption < 0.0f ? -1 : 1) * (EnergyDefaultConsumption*terrainAndCyclistSpecialityBonus);
				HeartbeatDefaultConsumptionModifiedByGroup -= (HeartbeatDefaultChange < 0.0f ? -1 : 1) * (HeartbeatDefaultChange*terrainAndCyclistSpecialityBonus);
			}
			float cardioParamIngame = CyclistData.GetCardioParamIngame(this);
			float staminaParamIngame = CyclistData.GetStaminaParamIngame(this);
			// Cardio adjusts energy by |base|×(cardio/25 - 0.2). Cardio 5 has no effect, and
			// cardio 10 takes off 20% of |base|.
			EnergyDefaultConsumptionModifiedByGroup -= (EnergyDefaultConsumption < 0 ? -1 : 1) * (EnergyDefaultConsumption*(cardioParamIngame/25.0f-0.20f));
			//a champion with 100 won't recover Heatbeat
			HeartbeatDefaultConsumptionModifiedByGroup -= (HeartbeatDefaultChange < 0 ? -1 : 1) * (HeartbeatDefaultChange*(cardioParamIngame+staminaParamIngame)/100);

			// Values before the bike influence, kept alongside the after-bike values below. Both
			// pairs are public fields.
			LastTileEnergyDifferenceWithoutBike = EnergyDefaultConsumptionModifiedByGroup;
			LastTileHeartbeatDifferenceWithoutBike = HeartbeatDefaultConsumptionModifiedByGroup;					
			
			EnergyDefaultConsumptionModifiedByGroup -= (EnergyDefaultConsumption < 0.0f ? -1 : 1) * (EnergyDefaultConsumption*ParamEnergyBikeInfluence);
			HeartbeatDefaultConsumptionModifiedByGroup -= (HeartbeatDefaultChange < 0.0f ? -1 : 1) * (HeartbeatDefaultChange*ParamHeartbeatBikeInfluence);
									
			if(State.Action == CyclistActionType.TEAM_ATTACK || State.Action == CyclistActionType.TEAM_ATTACK_SUPPORT)
			{
				//Each time a rider partecipates in another rider's Team Attack action, their Energy Consumption increases by 10% (+10% at first supporter, +20% at second, +30% at third)		
				EnergyDefaultConsumptionModifiedByGroup *= 1.0f + TeamAttackCounter*0.1f;
			}

			LastTileEnergyDifferenceWithBike = EnergyDefaultConsumptionModifiedByGroup;
			LastTileHeartbeatDifferenceWithBike = HeartbeatDefaultConsumptionModifiedByGroup;

			// Individual time trials drain energy at double rate.
			VirtualEnergy -= (GameplayController.Instance.IsTimeTrial && !GameplayController.Instance.IsTeamTimeTrial ? 2 : 1)*EnergyDefaultConsumptionModifiedByGroup;

			// Clamped to 0..10000 here. The VirtualEnergy setter then caps it again at the stage
			// limit.
			VirtualEnergy = Mathf.Max(0.0f, Mathf.Min(10000.0f, VirtualEnergy));

			Heartbeat += HeartbeatDefaultConsumptionModifiedByGroup;

			Heartbeat = Mathf.Max(60, Mathf.Min(200.0f, Heartbeat));

		}

		PreviousTileForEnergyAndHeartbeat = CurrentTile;
	}

	#endregion EnergyAndHeartbeat

	#region Gates/Rankings

	/// <summary>
	/// Each gate on a crossed tile is handled once for this rider. The scan runs from
	/// PreviousTileForGates to CurrentTile, so several gates can be processed in one call.
	/// </summary>
	void UpdateGates()
	{
		for(int i = PreviousTileForGates; i >= 0 && i < CurrentTile && i < GameplayController.Instance.Map.LengthInTiles; i++ )
		{
			EtapeGateData gateData = GameplayController.Instance.Map.GetGate(i);
			if( gateData != null )
			{
				float currentTime = GameplayController.Instance.GetCurrentRaceTime();

				// Crossing the finish sets Finished. The first finisher of a bunch stores the
				// group finish time, and on PLAINS stages every rider in that bunch is timed with
				// it.
				if(gateData.StaticData.IsFinishLine || gateData.StaticData.Type == EtapeGateType.GATE_TYPE_FINISH_LINE )
				{
					Finished = true;

					if(GameplayController.Instance.CyclistsGroupFinishTime <= 0.0f)
					{
						GameplayController.Instance.CyclistsGroupFinishTime = GameplayController.Instance.GetCurrentRaceTime();
					}

					if(gateData.StaticData.EtapeStaticData.TerrainType == EtapeTerrainType.PLAINS)
					{
						currentTime = GameplayController.Instance.CyclistsGroupFinishTime;
					}
				}

				// HandleGate returns the 1-based arrival order at this gate.
				int rank = HandleGate(gateData, currentTime);

				if(gateData.StaticData.IsFinishLine || gateData.StaticData.Type == EtapeGateType.GATE_TYPE_FINISH_LINE)
				{
					// The cyclist at index rank in Cyclists is checked. If it is more than
					// GROUPS_MERGING_GAP behind, the stored group time is cleared, so the next
					// finisher starts a new group time.
					if( rank < GameplayController.Instance.Cyclists.Count)
					{
						if(GameplayController.Instance.Cyclists[rank].Position.x + Globals.GROUPS_MERGING_GAP < Position.x)
						{
							GameplayController.Instance.CyclistsGroupFinishTime = 0.0f;
						}
					}
				}

				// Happens once per rider: both supplies are set back to one. In individual time
				// trials both are used at once.
				if(gateData.StaticData.Type == EtapeGateType.GATE_TYPE_RESTOCK && !PassedRestockZone)
				{
					PassedRestockZone = true;
					WaterBottleCount = 1;
					ConsumableGelCount = 1;

					if(GameplayController.Instance.IsTimeTrial && !GameplayController.Instance.IsTeamTimeTrial)
					{
						DrinkWater();
						EatConsumableGel();
					}

				}

				// Player-only effects: rewards, objectives and challenges (given the zero-based
				// position Ranking.Count - 1), the summit sound, the points popup, and an
				// analytics event sent through FlurryPluginManager the first time the player
				// crosses each gate.
				if(this is CyclistPlayer)
				{
					CyclistPlayer playerCyclist = this as CyclistPlayer;

					//Challenge Management
					InstantRewardManager.CheckRewardCrossingGate(playerCyclist, rank, gateData);
					playerCyclist.HandleGateRelatedTourObjectives(gateData.StaticData.Type, gateData.Ranking.Count - 1);
					
					int aquiredPolkaPoints = Singleton<StatisticsHelper>.Instance.PolkaPointForGate(GameplayController.Instance.Map.EtapeData.StaticData, gateData.StaticData, rank);
					int aquiredGreenPoints = Singleton<StatisticsHelper>.Instance.GreenPointForGate(GameplayController.Instance.Map.EtapeData.StaticData, gateData.StaticData, rank);

					playerCyclist.HandleGateRelatedChallenges(gateData, gateData.Ranking.Count - 1, aquiredPolkaPoints);

					playerCyclist.PlaySoundForPassingSummit(gateData, aquiredPolkaPoints);

					cyclistPointsAquiredAnimation.Show(gateData.StaticData.Type, aquiredPolkaPoints + aquiredGreenPoints);

					if(!gateData.PlayerCyclistCrossedGate)
					{
						gateData.PlayerCyclistCrossedGate = true;

						Dictionary<string, string> flurryParams = new Dictionary<string, string>();
						flurryParams.Add("rider_type", this.data.StaticData.Type.ToString());
						FlurryPluginManager.LogEvent("substage_" + gateData.StaticData.Type, flurryParams);
					}
				}
				
				PlayGateSounds(gateData);
			}

			PreviousTileForGates = CurrentTile;
		}
	}
	#endregion Gates

	#region resources

	/// <summary>
	/// Supply counts are 0 or 1. Negative timers mean idle.
	/// </summary>
	public int WaterBottleCount = 1;
	public int ConsumableGelCount = 1;
	public float WaterBottleDrinkingTimer = -1.0f;
	public float ConsumableGelEatingTimer = -1.0f;
	public float WaterBottleRequestCooldownTimer = -1.0f;
	public float ConsumableGelRequestCooldownTimer = -1.0f;

	/// <summary>
	/// Using a supply starts its cooldown (90 s water, 180 s gel). When the cooldown reaches zero,
	/// the count is refilled. Once the count is positive, the cooldown is set to -1. A restock
	/// refill therefore also ends a running cooldown on the next update.
	/// </summary>
	protected virtual void UpdateConsumableGelAndWater(bool fastUpdating)
	{
		WaterBottleDrinkingTimer -= Time.deltaTime  * GameplayController.Instance.GetFastForwardingSpeed();
		ConsumableGelEatingTimer -= Time.deltaTime  * GameplayController.Instance.GetFastForwardingSpeed();

		//WATER cooldown
		if(WaterBottleRequestCooldownTimer>0)
		{
			WaterBottleRequestCooldownTimer -= Time.deltaTime  * GameplayController.Instance.GetFastForwardingSpeed();
			if(WaterBottleRequestCooldownTimer <= 0)
			{
				WaterBottleCount = 1;
			}

			if(WaterBottleCount>0)
			{
				WaterBottleRequestCooldownTimer = -1;
			}
		}

		//GEL cooldown
		if(ConsumableGelRequestCooldownTimer>0)
		{
			ConsumableGelRequestCooldownTimer -= Time.deltaTime  * GameplayController.Instance.GetFastForwardingSpeed();
			if(ConsumableGelRequestCooldownTimer <= 0)
			{
				ConsumableGelCount = 1;
			}
			
			if(ConsumableGelCount>0)
			{
				ConsumableGelRequestCooldownTimer = -1;
			}
		}
	}

	#endregion resources

	#region Trail
	//Alpha defined here must be the same as the one in Globals (for arrow and cycliostBox alpha)
	private const float TrailAlpha = 0.75f;

	public tk2dSprite Trail;
	private float TrailShowTimer = 0.0f;
	/// <summary>
	/// TrailShowTimer also acts as the alpha once it drops to 0.75 or below. From 5 s the trail
	/// stays at the set alpha for 4.25 s, fades over 0.75 s and is hidden at 0. A value of
	/// float.MaxValue keeps it shown.
	/// </summary>
	private void UpdateTrail(bool fastUpdating)
	{
		if(Trail == null) return;
		
		TrailShowTimer -= Time.deltaTime * GameplayController.Instance.GetFastForwardingSpeed();
		if(TrailShowTimer<=TrailAlpha)
		{
			Trail.color = new Color(Trail.color.r, Trail.color.g, Trail.color.b, TrailShowTimer);
		}
		if(TrailShowTimer<=0)
		{
			Trail.gameObject.SetActive(false);
		}
	}

	public CyclistPointsAquiredAnimation cyclistPointsAquiredAnimation;

	#endregion 
	
	/// <summary>
	/// Restores race-start values and rebuilds PossibleActions. The initial acceleration is the
	/// RIDE_ALONG default for road index 0, and velocity starts at five times that.
	/// </summary>
	public virtual void Reset()
	{
		PreviousTileForAnimation = 0;
		PreviousTileForEnergyAndHeartbeat = 0;
		PreviousTileForGates = 0;
		CurrentTile = 0;

		Acceleration = new Vector2(GameDataManager.Instance.ActionStaticDataArray[(int)CyclistActionType.RIDE_ALONG].AccelerationDefault[0], 0.0f);
		Velocity = Acceleration*5.0f;
		VelocitySlopesInfluence = Velocity;
		// A random initial lane timer keeps riders from all changing lanes on the same frame.
		RoadLaneChangeTimer = Random.Range(0.0f, 2.0f);
		for(int i = 1; i <= (int)CyclistActionType.TEAM_ATTACK_SUPPORT; i ++)
		{
			CyclistActionType actionType = (CyclistActionType)i;
			PossibleActions[i] = new CyclistAction(actionType, this);
		}
		Heartbeat = 60;
		// Assigning State goes through the setter, so the old state's exit and the new state's
		// entry run here.
		State = GameplayController.Instance.IsTimeTrial && !GameplayController.Instance.IsTeamTimeTrial ? new CyclistSprintState() : CyclistState.GetDefaultState(this);
		
		TrailShowTimer = 0.0f;
		// The tutorial starts with 10000 energy. Otherwise energy comes from the stored data, and
		// the setter caps it at the stage limit.
		VirtualEnergy = GameplayController.Instance.IsTutorial ? 10000.0f : data.Energy;
		VirtualGreenPoints = data.GreenPoints;
		VirtualPolkaPoints = data.PolkaPoints;
		VirtualTotalTime = data.TotalTime;

		HadYellowJersey = data.IsYellowJersey;
		HadGreenJersey = data.IsGreenJersey;
		HadPolkaJersey = data.IsPolkaJersey;
		HadWhiteJersey = data.IsWhiteJersey;
		TeamAttackCounter = 0;
	}

	/// <summary>
	/// Team time trials use a random x of 5..9 and a random lane. Individual time trials use x = 7
	/// in lane 8. A forced first place puts the yellow jersey at 23 in lane 8, green at 22 in lane
	/// 1, others at 22 in lane 15. Everyone else gets a random x and steps back two road widths per
	/// try until a lane in 0..15 is free.
	/// </summary>
	public void SetStartPosition(bool forceBeingFirst = false)
	{
		if(GameplayController.Instance.IsTeamTimeTrial)
		{
			Position = new Vector2(
				Random.Range(5.0f, 9.0f),
				0.0f);
			RoadLane = PreviousRoadLane = Random.Range(0, 16);
		}
		else if(GameplayController.Instance.IsTimeTrial)
		{
			Position = new Vector2(7.0f, 0.0f);
			RoadLane = PreviousRoadLane = 8;
		}
		else if(forceBeingFirst)
		{
			Position = new Vector2(
				data.IsYellowJersey ? 23.0f : 22.0f,
				0.0f);
			RoadLane = PreviousRoadLane = data.IsYellowJersey ? 8 : data.IsGreenJersey ? 1 : 15;
		}
		else
		{
			Position = new Vector2(Random.Range(15.0f, 15.0f + MapHelpers.RoadElementWidthInSceneValues * 3.0f), 0.0f);
			RoadLane = PreviousRoadLane = Random.Range(0, 16);
			do
			{
				Position -= new Vector2(MapHelpers.RoadElementWidthInSceneValues * 2.0f, 0.0f);
				// The lane is set to 0, 4, 8 or 12 just before GetFreeTrackLane is called with
				// this rider. That call's x then becomes the lane.
				RoadLane = PreviousRoadLane = Random.Range(0, 4) * 4;
				RoadLane = PreviousRoadLane = (int)MapHelpers.GetFreeTrackLane(this).x;
			} while(RoadLane < 0 || RoadLane >= 16);
		}
	}

	public bool Finished = false;

	/// <summary>
	/// Copies the stage's virtual energy, time and points into data. Until this runs, data keeps
	/// its pre-stage values.
	/// </summary>
	public void StageFinished()
	{
		//personal
		data.Energy = VirtualEnergy;
		data.TotalTime = VirtualTotalTime;
		data.GreenPoints = VirtualGreenPoints;
		data.PolkaPoints = VirtualPolkaPoints;
	}
	
	//OTHERS
	public UnityEngine.Vector2 CalculateAcceleration(bool onlyPosibilities = false)
	{
		CyclistStaticActionData actionData = State == null ? 
			GameDataManager.Instance.ActionStaticDataArray[(int)CyclistActionType.RIDE_ALONG]
				:
				GameDataManager.Instance.ActionStaticDataArray[(int)State.Action];

		if(actionData.GetTerrainAndCyclistSpecialityBonus(CurrentAverageRoadType, data.StaticData.Type) < -900.0f)
			actionData = GameDataManager.Instance.ActionStaticDataArray[(int)CyclistActionType.SPRINT];

		float roadTypeAcceleration = actionData.AccelerationDefault[(int)CurrentRoadType];
		
		Vector2 acceleration = new Vector2(roadTypeAcceleration, 0.0f);

		//cyclist type bonus
		acceleration += new Vector2(roadTypeAcceleration*actionData.GetTerrainAndCyclistSpecialityBonus(CurrentAverageRoadType, data.StaticData.Type), 0.0f);

		//Cyclist speed parameter friction
		acceleration += new Vector2(roadTypeAcceleration*((CyclistData.GetSpeedParamIngame(this)*0.33f+VirtualEnergy/10000.0f*10.0f*0.66f)/10.0f-0.5f), 0.0f);
			

		//bike acceleration
		acceleration += new Vector2(roadTypeAcceleration * ParamSpeedBikeInfluence, 0.0f);

		if(this is CyclistPlayer)
		{
			if(State!=null && State.Action == CyclistActionType.SPRINT)
			{
				acceleration *= (this as CyclistPlayer).GetQTESpeedModifier();
			}
		}


		//if we are not considering posibilities, lets take into account also other factors, like group...
		if(!onlyPosibilities)
		{
			// Riding along takes the group's acceleration. Team attack roles use the acceleration
			// stored in their state.
			if(State == null || State.Action == CyclistActionType.RIDE_ALONG)
			{
				acceleration = Group.GetGroupAcceleration(acceleration);
			}
			else if(State is CyclistTeamAttackState)
			{
				acceleration = (State as CyclistTeamAttackState).TeamAttackAcceleration;
			}
			else if(State is CyclistTeamAttackSupporterState)
			{
				acceleration = (State as CyclistTeamAttackSupporterState).TeamAttackAcceleration;
			}

			acceleration = RoadLaneSlowDownTimer > 0.0f ? acceleration * 0.3f : acceleration;
		}
		return acceleration;	
	}

	/// <summary>
	/// Uses a bottle if available: heartbeat drops by 50 but not below 60, the 5 s drinking timer
	/// starts and the 90 s refill cooldown begins. Returns false with no bottle and changes
	/// nothing.
	/// </summary>
	public virtual bool DrinkWater()
	{
		if(WaterBottleCount > 0)
		{
			WaterBottleCount--;
			WaterBottleDrinkingTimer = 5.0f;
			Heartbeat = Mathf.Max(Heartbeat - 50, 60);

			WaterBottleRequestCooldownTimer = 90;
			
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Adds 1500 energy (capped at 10000, then at the stage limit by the setter) and starts a 180 s
	/// refill cooldown. Returns false when no gel is left.
	/// </summary>
	public bool EatConsumableGel()
	{
		if(ConsumableGelCount > 0)
		{
			ConsumableGelCount--;
			ConsumableGelEatingTimer = 5.0f;
			VirtualEnergy = Mathf.Min(VirtualEnergy + 1500, 10000);

			ConsumableGelRequestCooldownTimer = 180;
			
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// A finished rider counts as offensive, and a rider without a state does not.
	/// </summary>
	public bool IsOffensive()
	{
		if(Finished)
		{
			return true;
		}

		if(State == null)
		{
			return false;
		}
		return CyclistAction.IsOffensive(State.Action);
	}

	/// <summary>
	/// The thresholds are 1000 (starving) and 3000 (tired) on the 0..10000 energy scale.
	/// </summary>
	public bool IsStarving()
	{
		return VirtualEnergy < 1000.0f;
	}

	public bool IsTired()
	{
		return VirtualEnergy < 3000.0f;
	}


	/// <summary>
	/// True when both riders share the same team data and this rider is the leader.
	/// </summary>
	public bool IsLeaderFromCyclist(Cyclist c)
	{
		return data.TeamData == c.data.TeamData && data.IsLeader();
	}

	public bool IsPreparingToAttack()
	{
		return State.IsPreparingToAttack();
	}
	
	#region GetMethods
	
	public int GetCurrentTile()
	{
		return CurrentTile;
	}
	
	private int CurrentTile;
	/// <summary>
	/// -1 guarantees the first UpdateCyclist sees a tile change.
	/// </summary>
	private int PreviousTile = -1;
	private int PreviousTileForAnimation;
	private int PreviousTileForEnergyAndHeartbeat;
	private int PreviousTileForGates;

	private MapRoadType CurrentRoadType;
	private MapRoadType CurrentAverageRoadType;
	
	public MapRoadType GetCurrentRoadType()
	{
		return CurrentRoadType;
	}

	public MapRoadType GetCurrentAverageRoadType()
	{
		return CurrentAverageRoadType;
	}
	#endregion
	
	//TEAM
	public int TeamAttackCounter = 0;
	
	#region Display
	
	public void SetIndicatorActive(bool active)
	{
		if (SelectionIndicator != null)
			SelectionIndicator.SetActive(active);
	}

	/// <summary>
	/// Returns UNKNOWN without a group or peloton, and BEHIND when the peloton's GroupBegining is
	/// greater than this group's. Otherwise the rider's own group decides.
	/// </summary>
	public GroupPositioning GetGroupPositioning()
	{
		Group peloton = GameplayController.Instance.Peloton;

		if( this.Group == null || peloton == null )
		{
			return GroupPositioning.UNKNOWN;
		}

		if( peloton.GroupBegining > this.Group.GroupBegining )
		{
			return GroupPositioning.BEHIND;
		}
		else
		{
			return this.Group.PositioningForCyclist(this);
		}
	}

	public void PlayAnimation(string name)
	{
		AnimationMain.PlayCyclistAnimation(name);
		AnimationJersey.PlayCyclistAnimation(name);
	}

	/// <summary>
	/// The outline is shown exactly when the animations and shadow are hidden.
	/// </summary>
	public void ShowAnimations(bool show)
	{
		AnimationJersey.gameObject.SetActive(show);
		AnimationMain.gameObject.SetActive(show);
		ImgOutline.SetActive(!show);
		Shadow.gameObject.SetActive(show);
	}

	/// <summary>
	/// Resuming restores the last computed AnimationFramerate and puts the outline on a random
	/// frame 0..3.
	/// </summary>
	public void PauseAnimation(bool pause = true)
	{
		if(pause)
		{
			AnimationJersey.SetFrameRate(0);
			AnimationMain.SetFrameRate(0);
			ImgOutline.GetComponent<tk2dSpriteAnimator>().Pause();
		}
		else
		{
			AnimationJersey.SetFrameRate(AnimationFramerate);
			AnimationMain.SetFrameRate(AnimationFramerate);
			ImgOutline.GetComponent<tk2dSpriteAnimator>().Resume();
			ImgOutline.GetComponent<tk2dSpriteAnimator>().SetFrame(Random.Range(0, 4));
		}
	}

	public Shader shader;
	
	/// <summary>
	/// Jersey priority: yellow, then polka and green (each only with points above zero), then
	/// white. The tutorial skips all of them. Otherwise the team jersey shader is used with its
	/// pattern texture and three colors. Reading renderer.material gives this rider its own
	/// material instance.
	/// </summary>
	public void CreateShader() {
		if (AnimationJersey.renderer != null || AssignedId == 0) {
			if (_data.IsYellowJersey && !GameplayController.Instance.IsTutorial ) {
				Material material = AnimationJersey.renderer.material;
				shader = Resources.Load<Shader>("Shaders/SpecialJerseyShader");
				material.shader = shader;
				material.SetColor("_Color1", new Color(255.0f/255.0f, 255.0f/255.0f, 0.0f/255.0f));
			} else if (_data.IsPolkaJersey && !GameplayController.Instance.IsTutorial && _data.PolkaPoints > 0) {
				Material material = AnimationJersey.renderer.material;
				material.mainTexture = Resources.Load("LWF/atlas_pattern_polka", typeof(Texture2D)) as Texture2D;
			} else if (_data.IsGreenJersey && !GameplayController.Instance.IsTutorial && _data.GreenPoints > 0) {
				Material material = AnimationJersey.renderer.material;
				shader = Resources.Load<Shader>("Shaders/SpecialJerseyShader");
				material.shader = shader;
				material.SetColor("_Color1", new Color(0.24f, 0.82f, 0.3f));
			} else if (_data.IsWhiteJersey && !GameplayController.Instance.IsTutorial) {
				Material material = AnimationJersey.renderer.material;
				shader = Resources.Load<Shader>("Shaders/SpecialJerseyShader");
				material.shader = shader;
				material.SetColor("_Color1", new Color(0.87f, 0.87f, 0.87f));
			} else {
				Material material = AnimationJersey.renderer.material;
				shader = Resources.Load<Shader>("Shaders/JerseyShader");

				JerseyStaticData jersey = data.TeamData != null ? data.TeamData.Jersey : data.StaticData.TeamStaticData.JerseyStaticData;

				Texture2D jerseyPatternTexture = Resources.Load("LWF/atlas_pattern_" + jersey.JerseyPatternId, typeof(Texture2D)) as Texture2D;
				material.shader = shader;
				material.SetTexture("_PatternTex", jerseyPatternTexture);

				material.SetColor("_Color1", jersey.JerseyColors[0]);
				material.SetColor("_Color2", jersey.JerseyColors[1]);
				material.SetColor("_Color3", jersey.JerseyColors[2]);
			}	
		}
	}
	
	/// <summary>
	/// Does nothing while the outline is active. Attack, sprint and team attack get a red trail,
	/// and support a green one; both stay shown. Pace actions show only for the player and fade
	/// after 5 s.
	/// </summary>
	private void ChangeTrailColor()
	{
		if(ImgOutline.activeSelf)
		{
			return;
		}
		
		if(Trail != null)
		{
			switch (State.Action)
			{
			case CyclistActionType.ATTACK : 
			case CyclistActionType.SPRINT : 
			case CyclistActionType.TEAM_ATTACK :
				Trail.color = new Color(239.0f/255,13.0f/255,0/255, TrailAlpha);
				TrailShowTimer = float.MaxValue;
				Trail.gameObject . SetActive(true);
				break;
			case CyclistActionType.TEAM_ATTACK_SUPPORT :
				Trail.color = new Color(27.0f/255,180.0f/255,51.0f/255, TrailAlpha);
				TrailShowTimer = float.MaxValue;
				Trail.gameObject . SetActive(true);
				break;
			case CyclistActionType.RIDE_ALONG :
				Trail.color = new Color(27.0f/255,180.0f/255,51.0f/255, TrailAlpha);
				TrailShowTimer = 5.0f;
				Trail.gameObject . SetActive(this is CyclistPlayer);
				break;
			case CyclistActionType.SLOW_PACE :
				Trail.color = new Color(0/255f,60.0f/255,245.0f/255, TrailAlpha);
				TrailShowTimer = 5.0f;
				Trail.gameObject . SetActive(this is CyclistPlayer);
				break;
			case CyclistActionType.FAST_PACE :
				Trail.color = new Color(255f/255,128.0f/255,51.0f/255, TrailAlpha);
				TrailShowTimer = 5.0f;
				Trail.gameObject . SetActive(this is CyclistPlayer);
				break;
			}
		}
	}
	
	public CyclistBox CyclistBoxUI;
	public GameObject NameLabelsParent;
	public TextMesh NameLabel;
	public TextMesh NameLabelShadow;
	public GameObject SelectionIndicator;

	#endregion
	
	#region ADVANCED

	public CyclistAnimationMain AnimationMain;
	public CyclistAnimationJersey AnimationJersey;

	#region Outline And Shadow

	public GameObject ImgOutline;

	public tk2dSprite Shadow;
	#endregion Outline And Shadow

	#region NameMethods
	public int AssignedId { get; private set; }
	/// <summary>
	/// The setter accepts null. A non-null value refreshes the Virtual* energy, points and total
	/// time from it.
	/// </summary>
	public CyclistData data 
	{
		get
		{
			return _data;
		}
		set
		{
			_data = value;
			
			if( _data != null )
			{
				VirtualEnergy = value.Energy;
				VirtualGreenPoints = value.GreenPoints;
				VirtualPolkaPoints = value.PolkaPoints;
				VirtualTotalTime = value.TotalTime;
			}
		}
	}
	public void SetAssignedId(int id)
	{
		AssignedId = id;
	}

	#endregion NameMethods

	#region Energy limit

	/// <summary>
	/// Energy can never exceed the stage's starting energy, or 5000 if that is lower. The tutorial
	/// allows 10000. data.Energy changes only in StageFinished, so the limit stays fixed during a
	/// stage.
	/// </summary>
	public float CurrentStageEnergyLimitLock { get {
			if (GameplayController.Instance.IsTutorial)
				return 10000.0f;
			return Mathf.Max(data.Energy, 5000);
		} }
	
	//FROM PERSONAL DATA
	public int VirtualWhitePosition = -1;
	
	#endregion
		
	#region StateMachine
	/// <summary>
	/// The setter always calls OnExitState on the current state first. A requested state that is
	/// not possible is replaced by the first available of fast pace, default and always-possible.
	/// The new state is entered, and the trail recolored, only if it differs from the current one
	/// and is possible.
	/// </summary>
	public CyclistState State 
	{ 
		get
		{
			return _state;
		} 
		set
		{
			if(_state!=null)
			{
				_state.OnExitState();
			}

			if( value != null && !value.IsStatePossible(this) )
			{
				value = null;
			}

			CyclistState nextState = value ?? CyclistState.GetFastPaceIfPossible(this) ?? CyclistState.GetDefaultState(this) ?? CyclistState.GetAlwaysPossibleState(this);

			if (_state != nextState && nextState.IsStatePossible(this)) {
				_state = nextState;
				_state.OnEnterState(this);
				ChangeTrailColor();
			}
		}
	}

	#endregion

	#region Heartbeat
	public float VirtualEnergy {
		get
		{
			return _virtualEnergy;
		}
		set
		{
			_virtualEnergy = Mathf.Min(value, CurrentStageEnergyLimitLock);
		}
	}

	#endregion Heartbeat

	#region Gates/Rankings
	public float VirtualTotalTime;
	public int VirtualGreenPoints;
	public int VirtualPolkaPoints;
	public int VirtualYellowPosition;
	public int VirtualPolkaPosition;
	public int VirtualGreenPosition;

	public bool HadYellowJersey;
	public bool HadGreenJersey;
	public bool HadPolkaJersey;
	public bool HadWhiteJersey;

	public bool PassedRestockZone;

	protected int aquiredGreenPoints;
	protected int aquiredPolkaPoints;

	public float LastTileEnergyDifferenceWithBike;
	public float LastTileEnergyDifferenceWithoutBike;
	public float LastTileHeartbeatDifferenceWithBike;
	public float LastTileHeartbeatDifferenceWithoutBike;

	/// <summary>
	/// Total frame time across consecutive fast updates. It is reset by any normal update.
	/// </summary>
	public float TimeAccumulator = 0.0f;
	protected bool FlagLastUpdateWasFast;

	protected bool Initialized = false;

	public int GroupIndex;
	/// <summary>
	/// When true, Position reports FakePosX instead of the transform.
	/// </summary>
	public bool IsFake;
	public float FakePosX;

	/// <summary>
	/// The rider's id is appended to the gate ranking, and rank is the new count. When an override
	/// data object is given, its id is recorded and the points and time go to that data instead of
	/// this rider.
	/// </summary>
	public virtual int HandleGate(EtapeGateData gateData, float time, CyclistData overrideAssigmentCyclistData = null, int overrideCyclistAssignedId = -1 )
	{
		gateData.Ranking.Add(overrideAssigmentCyclistData != null ? overrideCyclistAssignedId : AssignedId);
		int rank = gateData.Ranking.Count;
		// Adding rank/1000 keeps times at one gate distinct and ordered by arrival.
		time += rank/1000.0f; //Debug Distraction for the gates arrays. The first car throws his time slightly small
		
		// For tours 2 to 8, the first three get 10, 6 and 4 seconds off. For example, rank 2 at
		// 3600 s is recorded as 3600.002 - 6 = 3594.002.
		if(GameplayController.Instance.Map.EtapeData.StaticData.EtapeTourId >= 2 && GameplayController.Instance.Map.EtapeData.StaticData.EtapeTourId <= 8)
		{
			if(rank == 1)
				time -= 10;
			else if(rank == 2)
				time -= 6;
			else if(rank == 3)
				time -= 4;
		}
		gateData.CyclistsTime.Add(time); 

		aquiredGreenPoints = Singleton<StatisticsHelper>.Instance.GreenPointForGate(GameplayController.Instance.Map.EtapeData.StaticData, gateData.StaticData, rank);
		aquiredPolkaPoints = Singleton<StatisticsHelper>.Instance.PolkaPointForGate(GameplayController.Instance.Map.EtapeData.StaticData, gateData.StaticData, rank);

		if(aquiredPolkaPoints>0)
		{
			if(overrideAssigmentCyclistData != null)
			{
				overrideAssigmentCyclistData.PolkaPoints += aquiredPolkaPoints;
			}
			else
			{
				VirtualPolkaPoints += aquiredPolkaPoints;
			}
			// Rankings are reordered only when points were actually gained.
			Singleton<StatisticsHelper>.Instance.ReorderPolkaRanking(this);
		}
		if(aquiredGreenPoints>0)
		{
			if(overrideAssigmentCyclistData != null)
			{
				overrideAssigmentCyclistData.GreenPoints += aquiredGreenPoints;
			}
			else
			{
				VirtualGreenPoints += aquiredGreenPoints;
			}
			Singleton<StatisticsHelper>.Instance.ReorderGreenRanking(this);
		}
		
		if( gateData.StaticData.IsFinishLine || gateData.StaticData.Type == EtapeGateType.GATE_TYPE_FINISH_LINE)
		{
			if(overrideAssigmentCyclistData != null)
			{
				overrideAssigmentCyclistData.TotalTime += time;
			}
			else
			{
				// The stage time is added to the total stored before the stage, not to the running
				// virtual total.
				VirtualTotalTime = data.TotalTime + time;
			}
														   
		}

		return rank;
	}

	void PlayGateSounds(EtapeGateData gateData)
	{
 
		// Only Cyclists[0], and only while its renderer is visible. A polka gate starts the sound
		// and locks it for 3 s through isSummitSoundPlaying.
		if (!isSummitSoundPlaying && this == GameplayController.Instance.Cyclists[0] && renderer.isVisible)
		{
			if (gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_1
				|| gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_2
				|| gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_3
				|| gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_4
				|| gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_HC)
			{
				isSummitSoundPlaying = true;
				Singleton<SoundManager>.Instance.PlaySound("CHOPPER", false);
			}
		}
	}

	#endregion Gates

	#endregion ADVANCED
}
