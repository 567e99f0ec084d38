/*
 * Drives one player cyclist's status box in the gameplay UI: name, specialisation icon, speed,
 * rank, current action, heart rate and an animated energy bar. Setup runs once, from Start or
 * lazily from Update as soon as Cyclist is assigned; it links the box back to the cyclist, picks
 * its slot with leaders first, and tweens it into place. Each frame UpdateBoxData eases the
 * displayed Energy toward the cyclist's VirtualEnergy, while labels, icons and the heart animation
 * refresh only when UpdateTimer runs out. Select opens or closes the box, asks GameplayUI to
 * deselect and slide the other boxes, and points the game camera at the cyclist.
 */
using UnityEngine;
using System.Linq;

public class CyclistBox : MonoBehaviour 
{
	/// <summary>
	/// UpdateTimer is reset to this after each refresh, so labels and icons change once per
	/// UPDATE_TIME seconds rather than every frame.
	/// </summary>
	public const float UPDATE_TIME = 1.0f;
	/// <summary>
	/// Fill speeds are in energy units per second on a 0..10000 scale; at 5000 an empty bar fills
	/// in about 2 seconds, at 800 in about 12.5 seconds.
	/// </summary>
	private const float ENERGY_FILL_SPEED_AT_ETAPE_START = 5000.0f;
	private const float ENERGY_FILL_SPEED = 800.0f;
	public Cyclist Cyclist;
	/// <summary>
	/// Guards SetCyclistData so its setup runs exactly once, after Cyclist is first non-null.
	/// </summary>
	private bool Loaded = false;
	public float UpdateTimer = 0;
	public bool Selected = false;
	/// <summary>
	/// Remembers the last Select argument so that SetCyclistData can apply a selection made before
	/// the box finished loading.
	/// </summary>
	private bool isToBeSelectedAtStart = false;
	/// <summary>
	/// Index into UP_BOX_POSITIONS and DOWN_BOX_POSITIONS, so it must stay within 0..4.
	/// </summary>
	public int BoxSlot = 0;
	public UISprite Icon;
	public UISprite LeaderStarOpenBoxPosition;
	public UISprite LeaderStarCloseBoxPosition;
	public UISprite EnergyBarSprite;
	public UISprite EnergyBarLimitLockSprite;
	public UISprite EnergyBarLimitLockBlinkSprite;
	public Animator EnergyBarFillingAnimator;
	/// <summary>
	/// Displayed energy, which lags behind Cyclist.VirtualEnergy while the bar animates upward.
	/// </summary>
	private float Energy = 0.0f;
	/// <summary>
	/// The blink sprite stays visible while this is at or above zero.
	/// </summary>
	private float EnergyBarLimitLockBlinkSpriteEnabledTimer = 0.0f;
	public UISprite CurrentActionSprite;
	public UISprite HeartSprite;
	public Animation HeartSpriteAnimation;
	public AnimationClip HeartSpriteAnimationClipNormal;
	public AnimationClip HeartSpriteAnimationClipRecovery;
	public GameObject AdditinalInfoParent;
	public UILabel SpeedLabel;
	public UILabel SpeedSuffixLabel;
	public UILabel RankLabel;
	public UILabel SpecialisationLabel;
	public UILabel NameLabel;
	public UISprite GlowOpened;	
	public UISprite GlowClosed;
	//
	public static float[] UP_BOX_POSITIONS = 	{663.0f,453.0f,243.0f,33.0f,-177.0f};
	/// <summary>
	/// From slot 1 onward each DOWN entry is 93 units below its UP entry (453 vs 360), leaving room
	/// for the taller opened box above; slot 0 sits at 663 in both.
	/// </summary>
	public static float[] DOWN_BOX_POSITIONS = 	{663.0f,360.0f,150.0f,-60.0f,-270.0f};
	//
	public BoxCollider CyclistBoxCollider;
	/// <summary>
	/// Opened values enlarge the tap area to match an expanded box; SetCyclistData starts leaders
	/// with the opened collider.
	/// </summary>
	public static Vector3 CyclistBoxColliderOpenedCenter = 	new Vector3(43.4f, -22.6f, 0.0f);
	public static Vector3 CyclistBoxColliderOpenedSize = 	new Vector3(218.8f, 128.62f, 1.0f);
	public static Vector3 CyclistBoxColliderClosedCenter = 	new Vector3(4.5f, -0.9f, 0.0f);
	public static Vector3 CyclistBoxColliderClosedSize = 	new Vector3(145.84f, 94.5f, 1.0f);
	//---------------------
	
	void Start()
	{
		// If Cyclist is still unset here, SetCyclistData does nothing and Update keeps retrying.
		HeartSpriteAnimationClipNormal = HeartSpriteAnimation.GetClip("HeartPumping");
		HeartSpriteAnimationClipRecovery = HeartSpriteAnimation.GetClip("HeartRecovery");
		
		
		SetCyclistData();
		return;
	}
	
	void Update()
	{
		//lazy init
		if (Loaded == false)
		{
			// Retried every frame until a Cyclist has been assigned.
			SetCyclistData();
		}
		//
		if (Cyclist != null)
		{
			UpdateBoxData();
		}
		return;
	}
	
	private void UpdateBoxData()
	{
		//ENERGY VALUE FILLING ANIMATION
		float fillSpeed = (GameplayController.Instance.EndTime - GameplayController.Instance.StartTime < 2.5f) ? ENERGY_FILL_SPEED_AT_ETAPE_START : ENERGY_FILL_SPEED;
		// The step is capped by the remaining gap and goes negative when VirtualEnergy falls below
		// Energy, so drops are shown at once. Example: fillSpeed 800 and deltaTime 0.02 give a
		// step of 16; a gap of 100 adds 16, a gap of 5 adds only 5.
		float energyDiff = Mathf.Min(fillSpeed*Time.deltaTime,Cyclist.VirtualEnergy - Energy);
		// True while the bar still needs a full step to catch up, or while the gel eating timer is
		// at 4.5 or more.
		bool enegyRestored = energyDiff >= fillSpeed *Time.deltaTime || Cyclist.ConsumableGelEatingTimer >= 4.5f;
		Energy += energyDiff;
		// fillAmount runs 0..1, so 10000 energy is a full bar.
		EnergyBarSprite.fillAmount = Energy/10000.0f;
		//energy locl blinker
		if (EnergyBarFillingAnimator.enabled && !enegyRestored && (Energy + 500.0f > Cyclist.CurrentStageEnergyLimitLock))
			EnergyBarLimitLockBlinkSpriteEnabledTimer = 5.0f;
		// The timer is re-armed to 5 seconds while the filling animator is on, the bar is not
		// catching up, and Energy is within 500 of CurrentStageEnergyLimitLock; it then counts
		// down each frame.
		EnergyBarLimitLockBlinkSpriteEnabledTimer -= Time.deltaTime;
		EnergyBarLimitLockBlinkSprite.gameObject.SetActive(EnergyBarLimitLockBlinkSpriteEnabledTimer >= 0.0f);
		//
		//turn off animation
		if (Cyclist.Finished == true){ 
			// A finished cyclist's bar stops animating; otherwise the animator is switched on when
			// a refill starts and switched off at the next timed refresh after catching up.
			EnergyBarFillingAnimator.enabled = false;
		}
		else if (enegyRestored && !EnergyBarFillingAnimator.enabled)
		{
			EnergyBarFillingAnimator.enabled = true;
		}
		
		
		
		UpdateTimer-= Time.deltaTime;
		if (UpdateTimer <= 0.0f)
		{
			UpdateTimer = UPDATE_TIME;
			// Rank is the cyclist's index in GameplayController.Cyclists plus one, so it depends
			// on that list being kept in race order; speed is shown as a whole number with at
			// least two digits.
			if (Cyclist.Finished == false)
			{
				//CURRENT SPEED
				SpeedLabel.text = GameplayController.Instance.Map.SceneVelocityInKmOrMiles(Cyclist.Velocity.magnitude).ToString("00.");
				
				//RANK
				RankLabel.text = (GameplayController.Instance.Cyclists.IndexOf(Cyclist)+1).ToString();
				
				
				//CURRENT ACTION
				if (Cyclist.State != null)
				{
					// Actions not listed here leave the previous sprite in place.
					switch (Cyclist.State.Action)
					{
						case CyclistActionType.SPRINT:
							CurrentActionSprite.spriteName = "sprint";
							break;
						case CyclistActionType.TEAM_ATTACK:
						case CyclistActionType.TEAM_ATTACK_SUPPORT:
							CurrentActionSprite.spriteName = "team_attack";
							break;
						case CyclistActionType.ATTACK:
							CurrentActionSprite.spriteName = "attack";
							break;
						case CyclistActionType.SLOW_PACE:
							CurrentActionSprite.spriteName = "slow_pace";
							break;
						case CyclistActionType.RIDE_ALONG:
							CurrentActionSprite.spriteName = "ride_along";
							break;
						case CyclistActionType.FAST_PACE:
							CurrentActionSprite.spriteName = "fast_pace";
							break;						
					}
				}
				
				//HEART RATE
				float heart = Cyclist.Heartbeat;
				// Each band sets a colour and pump speed; for example, a heartbeat of 130 gives
				// "heart_red" at speed 2.0.
				float animationSpeed = 1.0f;
				if (heart < 80.0f)
				{
					HeartSprite.spriteName = "heart_green";
					animationSpeed = 0.5f;
				}
				else if (heart < 100.0f)
				{
					HeartSprite.spriteName = "heart_yellow";
					animationSpeed = 1.0f;
				}
				else if (heart < 120.0f)
				{
					HeartSprite.spriteName = "heart_orange";
					animationSpeed = 1.5f;
				}
				else if (heart < 160.0f)
				{
					HeartSprite.spriteName = "heart_red";
					animationSpeed = 2.0f;
				}
				else if (heart < 180.0f)
				{
					HeartSprite.spriteName = "heart_pink";
					animationSpeed = 2.5f;
				}
				else
				{
					HeartSprite.spriteName = "heart_purple";
					animationSpeed = 3.0f;
				}
				// Each clip gets a random offset in -0.1..0.1 added to the band's speed.
				foreach (AnimationState animation in HeartSprite.GetComponent<Animation>())
				{
					animation.speed = animationSpeed + UnityEngine.Random.Range(-0.1f,0.1f);
				}
				
	
				//ENERGY BAR
				
				//after chold down
				if (enegyRestored == false && EnergyBarFillingAnimator.enabled == true)
				{
					// Once the bar has caught up, the filling animation stops and the bar colour
					// returns to opaque white.
					EnergyBarFillingAnimator.enabled = false;
					EnergyBarSprite.color = new Color(1.0f,1.0f,1.0f,1.0f);
				}				
	
				//WATER ANIMATION
				if (GameplayController.Instance.GetCyclistById(Cyclist.AssignedId).WaterBottleDrinkingTimer > 0 && HeartSpriteAnimation.name.Equals(HeartSpriteAnimationClipRecovery.name) == false)
				{
					// The recovery clip is chosen while the water bottle drinking timer of the
					// cyclist found by AssignedId is positive; otherwise the normal clip plays.
					HeartSpriteAnimation.Play(HeartSpriteAnimationClipRecovery.name);
				}
				else if (HeartSpriteAnimation.name.Equals(HeartSpriteAnimationClipNormal.name) == false)
				{
					HeartSpriteAnimation.Play(HeartSpriteAnimationClipNormal.name);
				}
				// The heart colour is reset to white except in the recovery case, where it is left
				// as it was.
				HeartSprite.color = (HeartSpriteAnimation.name.Equals(HeartSpriteAnimationClipRecovery.name)) ? HeartSprite.color :  new Color(1.0f,1.0f,1.0f,1.0f);
				
				// ugly tutorial fixes
				if (GameplayController.Instance.IsTutorial == true)
				{
					// Tutorial stages decide whether the heart keeps pumping: certain Tutorial2
					// steps return early for slot 0 or slot 1, Tutorial3 returns from
					// IMPORTANT_TIP on, Tutorial4 freezes the heart below 120, and any other
					// tutorial always freezes it.
					if (GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial2 &&
						((GameplayController.Instance.GetAdaptee() as GameplayControllerHandlerTutorial2).Step >= GameplayControllerHandlerTutorial2.Tutorial2Steps.AVOID_BARRIERS &&
						(GameplayController.Instance.GetAdaptee() as GameplayControllerHandlerTutorial2).Step <= GameplayControllerHandlerTutorial2.Tutorial2Steps.RIGHT_COLLTOUR) &&
						(GameplayController.Instance.GetAdaptee() as GameplayControllerHandlerTutorial2).Step != GameplayControllerHandlerTutorial2.Tutorial2Steps.NONE &&
						BoxSlot == 0
					)
						return;
					else if (
						GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial2 &&
						((GameplayController.Instance.GetAdaptee() as GameplayControllerHandlerTutorial2).Step >= GameplayControllerHandlerTutorial2.Tutorial2Steps.GEL_TAKE &&
						(GameplayController.Instance.GetAdaptee() as GameplayControllerHandlerTutorial2).Step != GameplayControllerHandlerTutorial2.Tutorial2Steps.NONE &&
						BoxSlot == 1)
					)
						return;
					else if (GameplayController.Instance.IsTutorial == true && 
						GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial3 && 
						(GameplayController.Instance.GetAdaptee() as GameplayControllerHandlerTutorial3).Step >= GameplayControllerHandlerTutorial3.Tutorial3Steps.IMPORTANT_TIP &&
						(GameplayController.Instance.GetAdaptee() as GameplayControllerHandlerTutorial3).Step != GameplayControllerHandlerTutorial3.Tutorial3Steps.NONE
						)
						return;
					else if (GameplayController.Instance.IsTutorial == true && 
						GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial4	
						)
					{
						if (heart < 120.0f)
						{
							HeartSpriteAnimation.Stop();
							HeartSprite.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
						}
					}
					else
					{
						HeartSpriteAnimation.Stop();
						HeartSprite.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
					}
				}
				else
				if (heart < 120.0f)
				{
					// Outside tutorials a heartbeat below 120 (green, yellow or orange) shows a
					// still heart at scale 1; only red and above pulse.
					HeartSpriteAnimation.Stop();
					HeartSprite.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				}
			}
			else
			{
				// After the finish the heart is hidden and the bar turned white; speed and rank
				// labels keep their last values.
				HeartSprite.gameObject.SetActive(false);
				EnergyBarSprite.color = new Color(1.0f,1.0f,1.0f,1.0f);
			}
		}
	}
	
	private void SetCyclistData()
	{
		// Runs its body only once, and only after Cyclist has been set.
		if (Loaded == false && Cyclist != null)
		{
			Loaded = true;
			gameObject.transform.localScale = new Vector3(2.2f,2.2f,1.0f);
			
			Cyclist.CyclistBoxUI = this;
			
			//OTHER DATA
			//NAME
			string cyclistName = (Cyclist.data.TeamData.IsPlayerTeam) ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[Cyclist.data.StaticData.CyclistId] : Cyclist.data.StaticData.FullName;
			
			//IF MULTIPLAYER
			if (GameplayController.Instance.IsMultiplayer)
			{
				// In multiplayer a name of two or more words becomes the first word plus the
				// second word's initial, for example "First Second" becomes "First S."; a single
				// word keeps the name chosen above.
				string[] names = Cyclist.data.TeamData.MultiplayerFacebookName.Split(' ');
				if (names.Length >= 2)
				{
					cyclistName = names[0] + ' ' + names[1].ToCharArray()[0] + '.';
				}
			}
			
			NameLabel.text = cyclistName;
			SpeedSuffixLabel.text = Localization.Localize("ID_SPEED_SUFFIX").ToUpper(); 
			SpeedLabel.text = "";
			RankLabel.text = "";
	
			
			// Cyclist types not listed keep the prefab's default icon and label.
			switch (Cyclist.data.StaticData.Type)
			{
				case CyclistType.SPRINTER:
					Icon.spriteName = "icon_sprinter";
					SpecialisationLabel.text = Localization.Localize("ID_SPRINTER");
					break;
				case CyclistType.CLIMBER:
					Icon.spriteName = "icon_climber";
					SpecialisationLabel.text = Localization.Localize("ID_CLIMBER");
					break;
				case CyclistType.ROULEUR:
					Icon.spriteName = "icon_wheeler";
					SpecialisationLabel.text = Localization.Localize("ID_ROULEUR");
					break;
				case CyclistType.BAROUDEUR:
					Icon.spriteName = "icon_adventurer";
					SpecialisationLabel.text = Localization.Localize("ID_BAROUDEUR");
					break;
			}
			//POSITION
			BoxSlot = GameplayController.Instance.PlayerCyclists.OrderByDescending(c => c.data.IsLeader()).ToList().IndexOf(Cyclist);
			//
			CyclistBoxCollider.center = Cyclist.data.IsLeader() ? CyclistBoxColliderOpenedCenter : CyclistBoxColliderClosedCenter;
			// BoxSlot comes from a stable sort of PlayerCyclists that puts leaders first, so a
			// leader lands in slot 0; leaders also start with the opened collider.
			CyclistBoxCollider.size = Cyclist.data.IsLeader() ? CyclistBoxColliderOpenedSize : CyclistBoxColliderClosedSize;
			
			//
			AdditinalInfoParent.SetActive(isToBeSelectedAtStart);
			// Applies a selection made through Select before this setup ran.
			Selected = isToBeSelectedAtStart;
			LeaderStarOpenBoxPosition.gameObject.SetActive(isToBeSelectedAtStart && Cyclist.data.IsLeader());
			LeaderStarCloseBoxPosition.gameObject.SetActive(!isToBeSelectedAtStart && Cyclist.data.IsLeader());
			
			// With 0 as the selected slot, every box from slot 1 onward goes to its DOWN position;
			// for example, slot 2 moves to 150.
			PositionBox(0);
			
			
			// The lock sprites cover the part of the bar above the limit; a limit of 7000 gives a
			// fillAmount of 0.3.
			EnergyBarLimitLockSprite.fillAmount = EnergyBarLimitLockBlinkSprite.fillAmount = 1.0f - (Cyclist.CurrentStageEnergyLimitLock/10000.0f);
			
			
			HeartSprite.GetComponent<Animation>().wrapMode = WrapMode.Loop;
		}
	}
	
	public void PositionBox(int selectedBoxSlot)
	{
		// Boxes below the selected slot take their DOWN position; with slot 1 selected, slot 3
		// goes to -60 while slot 0 stays at 663.
		PositionBox(BoxSlot > selectedBoxSlot);
	}
	
	public void PositionBox(bool isSelected)
	{
		Vector3 pos = new Vector3(0.0f,isSelected ? DOWN_BOX_POSITIONS[BoxSlot] : UP_BOX_POSITIONS[BoxSlot],0.0f);
		// Tweens the box to the target height over 0.3 seconds instead of jumping.
		TweenPosition.Begin(gameObject,0.3f,pos);
	}
	
	
	
	/// <summary>
	/// Select the specified toBeSelected.
	/// </summary>
	/// <param name='toBeSelected'>
	/// To be selected.
	/// </param>
	public void Select(bool toBeSelected = true)
	{
		// Stored so that a box not yet loaded applies this state during SetCyclistData.
		isToBeSelectedAtStart = toBeSelected;
		if (toBeSelected)
		{
			PositionBox(true);
			
			//deselect previous
			GameplayUI.Instance.DeselectCyclistsBoxes(BoxSlot);
			
			
			//slide boxes
			GameplayUI.Instance.UpdateCyclistBoxesPositions(BoxSlot);
		}
		
		// Selected still holds the old value here, so the action wheel opens only when an already
		// selected box is selected again, the cyclist has not finished, and the game is not
		// paused.
		if (GameplayUI.Instance.ActionWheelUI != null && 
		    toBeSelected && Selected && !GameplayController.Instance.GetCyclistById(Cyclist.AssignedId).Finished &&
		    !GameplayController.Instance.IsPaused()) 
		{
			GameplayUI.Instance.ActionWheelUI.Show();
		}
			
		Selected = toBeSelected;
		AdditinalInfoParent.SetActive(toBeSelected);
		CyclistBoxCollider.center = toBeSelected ? CyclistBoxColliderOpenedCenter : CyclistBoxColliderClosedCenter;
		CyclistBoxCollider.size = toBeSelected ? CyclistBoxColliderOpenedSize : CyclistBoxColliderClosedSize;
		
		if (toBeSelected)
		{		
			//follow


			GameplayController.Instance.GameCamera.SetCameraFollowedCyclist(Cyclist);
			// The camera switches to this cyclist, and its offsets are reset.
			GameplayController.Instance.GameCamera.ResetOffsets();
		}
		
		
		//icons
		UpdateBoxData();
		
		// The leader star is drawn in the opened or closed position to match the box state.
		LeaderStarOpenBoxPosition.gameObject.SetActive(Cyclist.data.IsLeader() && toBeSelected);
		LeaderStarCloseBoxPosition.gameObject.SetActive(Cyclist.data.IsLeader() && !toBeSelected);
	}
	
	public void Clicked()
	{
		// GameplayUI's active proxy decides how the tap is handled.
		GameplayUI.Instance.CyclistBoxClicked(this);
	}
	
	public void SetEnergyBarFull()
	{
		// The displayed energy jumps to full and the filling animator stops; later frames then
		// move Energy toward VirtualEnergy, immediately if that is lower.
		Energy = 10000.0f;
		EnergyBarFillingAnimator.enabled = false;
	}
}
