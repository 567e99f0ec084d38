using UnityEngine;

public class InGameCamera
{
	
	#region Swipe & Pan

	private static float MinSwipeDist = Screen.width/8;
	private static float MinPanDist = Screen.width/8;
	private static float MaxSwipeTime = 0.2f;
	
	private bool stopped = false;
	
	private Cyclist _cameraFollowedCyclist;
	private float TouchStartTime;
	private Vector2 TouchStartPos;
	
	private bool TouchCouldBeSwipe;
	
	float TouchOffset;
	private float PanOffset;
	
	private TouchPhase touchPhase;
	
	private float SwipeAndPanBlockedTimer = 0;

	
	private float unscaledDeltaTimePreviousTime;
	private float unscaledDeltaTime = 0;
	#endregion
	

	private Camera MainCamera {
		get { return GameplayController.Instance.MainCamera; }
	}

	public Vector2 Position {
		get { return new Vector2 (MainCamera.transform.localPosition.x, MainCamera.transform.localPosition.y); }
		set {
			float x = value.x;
			x = x > GameplayController.Instance.Map.TrackEndPosition ? GameplayController.Instance.Map.TrackEndPosition : x < GameplayController.Instance.Map.TrackBeginPosition ? GameplayController.Instance.Map.TrackBeginPosition : x;
			x += TouchOffset + PanOffset;
			x = x > GameplayController.Instance.Map.TrackEndPosition ? GameplayController.Instance.Map.TrackEndPosition : x < GameplayController.Instance.Map.TrackBeginPosition ? GameplayController.Instance.Map.TrackBeginPosition : x;
			float y = GameplayController.Instance.Map.GetRoadHeight (x);
			MainCamera.transform.localPosition = new Vector3 (x, y, MainCamera.transform.localPosition.z);
			MainCamera.transform.localPosition = new Vector3 (x, y, MainCamera.transform.localPosition.z);
		}
	}

	public Cyclist CameraFollowedCyclist {
		get {
			return _cameraFollowedCyclist;
		}
		set {
			SetCameraFollowedCyclist (value, true);
		}
	}
	
	
	public void SetCameraFollowedCyclist(Cyclist c, bool ShowIndicator = true) {
		if (_cameraFollowedCyclist != null) {
			_cameraFollowedCyclist.SetIndicatorActive (false);
		}
		if (c != null && ShowIndicator) {
			c.SetIndicatorActive (true);
		}
		_cameraFollowedCyclist = c;
		if (GameplayController.Instance.MiniMap != null) {
			GameplayController.Instance.MiniMap.UpdateGroups ();
		}
		SwipeAndPanBlockedTimer = 0.2f;
	}
	
	public void ResetOffsets() {
		PanOffset = 0;
		TouchOffset = 0;
		SwipeAndPanBlockedTimer = 0.2f;
	}
	
	
	public void Update() {
		if (!stopped) {
			unscaledDeltaTime = unscaledDeltaTimePreviousTime == 0 ? 0 : (Time.realtimeSinceStartup - unscaledDeltaTimePreviousTime) * GameplayController.Instance.GetFastForwardingSpeed();
			unscaledDeltaTimePreviousTime = Time.realtimeSinceStartup;
			
			SwipeAndPanBlockedTimer -= unscaledDeltaTime;
			UpdateSwipingAndPanning();
			UpdatePosition();
		}
	}
	
	public void Stop() {
		stopped = true;
	}
	
	
	void UpdatePosition() {
		if (CameraFollowedCyclist != null && CameraFollowedCyclist.gameObject.activeSelf) {
			float smoothscale = Mathf.Max(Globals.CAMERA_SPEED * unscaledDeltaTime, Mathf.Abs(Position.x - (CameraFollowedCyclist.Position.x - TouchOffset - PanOffset))/10);
			float x = Position.x - TouchOffset - PanOffset < CameraFollowedCyclist.Position.x ? Position.x - TouchOffset - PanOffset + smoothscale : Position.x - TouchOffset - PanOffset - smoothscale;
			if (Mathf.Abs(Position.x - TouchOffset - PanOffset - CameraFollowedCyclist.Position.x) < Mathf.Abs(smoothscale)) {
				x = CameraFollowedCyclist.Position.x;
			}
			Position = new Vector2 (x, 0);
		}
	}

	private void UpdateSwipingAndPanning() {
		if (!GameplayController.Instance.EtapeFinished && !GameplayController.Instance.IsPaused()) {
			if (SwipeAndPanBlockedTimer <= 0 && !GameplayUI.Instance.ActionWheelUI.IsActionWheelShown()) {
				if (!GameplayController.Instance.IsTimeTrial || GameplayController.Instance.IsTeamTimeTrial) {
					if (!GameplayController.Instance.IsTutorial || GameplayController.Instance.IsTutorial && GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial4) {
						TouchCouldBeSwipe = TouchCouldBeSwipe && (Time.realtimeSinceStartup - TouchStartTime) < MaxSwipeTime;
						
						bool isInEditor = false;
						#if UNITY_EDITOR
						isInEditor = true;
						#endif
						
						if (Input.touchCount > 0 || isInEditor) {
							Vector2 touchPosition;
							if (isInEditor) {
								touchPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
								touchPhase = touchPhase == TouchPhase.Ended ? TouchPhase.Began : touchPhase;
								touchPhase = Input.GetMouseButtonDown(0) ? TouchPhase.Moved : Input.GetMouseButtonUp(0) ? TouchPhase.Ended : touchPhase;
							} else {
								Touch touch = Input.touches [0];
								touchPosition = touch.position;
								touchPhase = touch.phase;
							}
							switch (touchPhase) {
								case TouchPhase.Began:
									TouchCouldBeSwipe = true;
									this.TouchStartPos = touchPosition;
									TouchStartTime = Time.realtimeSinceStartup;
									break;
						
								case TouchPhase.Moved:
								case TouchPhase.Stationary:
									TouchOffset = MapHelpers.PixelValueToSceneValue(TouchStartPos.x - touchPosition.x) * 5;
									Position = new Vector2 (CameraFollowedCyclist.Position.x, Position.y);
									break;
						
								case TouchPhase.Canceled:
									TouchCouldBeSwipe = false;
									TouchOffset = 0;
						
									Position = new Vector2 (CameraFollowedCyclist.Position.x, Position.y);
									break;
						
								case TouchPhase.Ended:
									if (TouchCouldBeSwipe && Mathf.Abs(TouchOffset) > MapHelpers.PixelValueToSceneValue(MinSwipeDist)) {
										if (TouchOffset < 0)
											SwichToNextGroup (false);
										else
											SwichToNextGroup (true);
										ResetOffsets ();
									} else if (Mathf.Abs(TouchOffset) > MapHelpers.PixelValueToSceneValue(MinPanDist)) {
										Cyclist cyclist = Helpers.FindClosestCyclist (GameplayController.Instance.Cyclists, CameraFollowedCyclist.Position.x + TouchOffset + PanOffset);
										TouchOffset = 0;
										if (cyclist != null) {
											SetCameraFollowedCyclist (cyclist, false);
											PanOffset = Position.x - cyclist.Position.x;
											if (Mathf.Abs (PanOffset) > MapHelpers.RoadElementWidthInSceneValues * 5) {
												PanOffset = 0;
											}
										}
									} else {
										PanOffset = TouchOffset + PanOffset;
										TouchOffset = 0;
									}
									TouchCouldBeSwipe = false;
									SwipeAndPanBlockedTimer = 0.1f;
									break;
							}
						}
					}
				}
			}
		}
	}
	private void SwichToNextGroup(bool next = true) {
		if (CameraFollowedCyclist != null) {
			int indexOfCurr = GameplayController.Instance.Groups.IndexOf (CameraFollowedCyclist.Group);
			if (indexOfCurr >= 0) {
				if (next) {
					if (GameplayController.Instance.Groups.Count > indexOfCurr + 1) {
						SetCameraFollowedCyclist (GameplayController.Instance.Groups [indexOfCurr + 1].Cyclists [0], false);
					}
				} else {
					if (indexOfCurr - 1 >= 0) {
						SetCameraFollowedCyclist (GameplayController.Instance.Groups [indexOfCurr - 1].Cyclists [0], false);
					}
				}
			} else {
				Debug.LogError ("CAMERA - swipe error - current group not exist?! Current group: " + indexOfCurr.ToString ());
			}
		}
	}
}
