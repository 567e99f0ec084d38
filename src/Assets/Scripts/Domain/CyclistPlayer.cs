/*
 * Adds player-only behaviour on top of Cyclist. Each UpdateCyclist runs the base update, then,
 * unless paused, advances the QTE, runs periodic challenge checks, counts down summit-sound flags
 * and stops the heartbeat loop when needed. While not finished it also adds elapsed time to
 * heartbeat and energy bands. LateUpdate starts the heartbeat loop, so the stop check in
 * UpdateCyclist and the start check in LateUpdate together tie one looping sound to the
 * camera-followed cyclist. Gate handling reaches tour objectives, challenges and summit sounds
 * through the public Handle and PlaySound methods.
 */
using UnityEngine;

public class CyclistPlayer : Cyclist
{
	public QTE QTE;

	private float CheckChallengesTimer = 2.0f;

	public int riderTimeIndex = 0;
	public int riderTimeIndexEnergy = 0;

	/// <summary>
	/// Indices 0 to 5 hold seconds spent in each heartbeat band, from 180 and above (0) down to
	/// below 80 (5). Index 6 holds the total time.
	/// </summary>
	public float[] riderTimeOnDifferentHeartbeats = new float[7];
	/// <summary>
	/// Seconds spent in each energy band, from 8000 and above (index 0) down to below 2000 (index
	/// 4).
	/// </summary>
	public float[] riderTimeOnDifferentEnergy = new float[5];

	public bool isPlayingSummitSound1 = false;
	public bool isPlayingSummitSound2 = false;
	/// <summary>
	/// These countdowns only run while their matching isPlayingSummitSound flag is set, and clear
	/// that flag when they reach zero.
	/// </summary>
	private float sound1Timer = 4.0f;
	private float sound2Timer = 2.0f;
	public bool isPlaying = false;

	public CyclistPlayer()
	{
	}

	protected override void Start()
	{
		base.Start();
		if (Singleton<Controller>.Instance.ShouldOptimizePerformance) {
			ShowAnimations(true);
		}
	}

	#region CyclistImplementation
	public override void UpdateCyclist(bool fastUpdating)
	{
		base.UpdateCyclist(fastUpdating);

		// The base update still runs while paused; only the player-specific extras below stop.
		if (GameplayController.Instance.IsPaused()) return;

		UpdateQTE();
		UpdateChallenges(fastUpdating);
		UpdateSounds();
		StopHeartBeatSound();

		if (!Finished) {
			UpdateRiderHeartbeatTimes();
			UpdateRiderEnergyTimes();
		}
	}

	public override void LateUpdate()
	{
		base.LateUpdate();

		if (GameplayController.Instance.IsPaused()) return;

		PlayHeartbeatSound();
	}
	#endregion

	private void UpdateRiderHeartbeatTimes()
	{
		float heartbeat = Heartbeat;

		// For example, a heartbeat of 130 fails the checks for 80, 100 and 120, passes the check
		// for 160, and counts toward index 2.
		if (heartbeat < 80) {
			riderTimeIndex = 5;
		} else if (heartbeat < 100) {
			riderTimeIndex = 4;
		} else if (heartbeat < 120) {
			riderTimeIndex = 3;
		} else if (heartbeat < 160) {
			riderTimeIndex = 2;
		} else if (heartbeat < 180) {
			riderTimeIndex = 1;
		} else {
			riderTimeIndex = 0;
		}

		// Scaling by fast-forward speed makes fast-forwarded riding count as game time, both in
		// the band and in the total at index 6.
		riderTimeOnDifferentHeartbeats[riderTimeIndex] += Time.deltaTime * GameplayController.Instance.GetFastForwardingSpeed();
		riderTimeOnDifferentHeartbeats[6] += Time.deltaTime * GameplayController.Instance.GetFastForwardingSpeed();
	}

	private void UpdateRiderEnergyTimes()
	{
		float energy = VirtualEnergy;

		if (energy < 2000) {
			riderTimeIndexEnergy = 4;
		} else if (energy < 4000) {
			riderTimeIndexEnergy = 3;
		} else if (energy < 6000) {
			riderTimeIndexEnergy = 2;
		} else if (energy < 8000) {
			riderTimeIndexEnergy = 1;
		} else {
			riderTimeIndexEnergy = 0;
		}

		riderTimeOnDifferentEnergy[riderTimeIndexEnergy] += Time.deltaTime * GameplayController.Instance.GetFastForwardingSpeed();
	}

	public override void Reset()
	{
		base.Reset();

		// A fresh QTE is built on every Reset; in time trials it is also reset right away.
		QTE = new QTE(this);

		if (GameplayController.Instance.IsTimeTrial)
			QTE.Reset();
	}

	#region Strategy

	private void UpdateQTE()
	{
		if (QTE == null)
			return;

		QTE.Update();

		// Once the QTE is no longer active, a sprint state falls back to the default state, so the
		// sprint cannot outlast the QTE.
		if (!QTE.IsActive) {
			if (State is CyclistSprintState)
				State = CyclistState.GetDefaultState(this);
		}
	}

	public float GetQTESpeedModifier()
	{
		return QTE.SpeedModifierBonus;
	}
	#endregion

	#region Challenges

	public void HandleGateRelatedTourObjectives(EtapeGateType type, int rank)
	{
		Singleton<GameDataManager>.Instance.SingleplayerStateData.TourObjectivesManager.VerifyObjectiveTrigger(PlayerObjectiveEvent.CROSS_GATE, data, -1, type, rank);
	}

	public void HandleGateRelatedChallenges(EtapeGateData gateData, int rank, int aquiredPolkaPoints)
	{
		// multiplayer and tutorial doesnt use normal challenges
		if (!GameplayController.Instance.IsTutorial && !GameplayController.Instance.IsMultiplayer) {
			Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.CheckChallengesRelatedToGate(this, gateData, rank, aquiredPolkaPoints);
		}
	}

	private void UpdateChallenges(bool fastUpdating)
	{
		if (fastUpdating)
			return;

		// No challenge check runs during fast updates, because the method returns early. Otherwise
		// a check runs whenever 2 seconds of accumulated time have passed.
		CheckChallengesTimer -= TimeAccumulator;

		if (CheckChallengesTimer <= 0) {
			CheckChallengesTimer = 2.0f;
			Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.CheckChallengesRelatedToCyclist(this);
		}
	}
	#endregion

	private void UpdateSounds()
	{
		// This uses unscaled Time.deltaTime, unlike the band timers. A set flag stops the same
		// summit sound from starting again until its timer runs out.
		if (isPlayingSummitSound2)
			sound2Timer -= Time.deltaTime;

		if (isPlayingSummitSound1)
			sound1Timer -= Time.deltaTime;

		if (sound1Timer <= 0) {
			isPlayingSummitSound1 = false;
			sound1Timer = 2.0f;
		}

		if (sound2Timer <= 0) {
			isPlayingSummitSound2 = false;
			sound2Timer = 4.0f;
		}
	}

	private void PlayHeartbeatSound()
	{
		// The isPlaying flag stops the loop from restarting every frame. The loop starts only for
		// the camera-followed cyclist at 120 or more and not finished.
		if (!isPlaying && this == GameplayController.Instance.GameCamera.CameraFollowedCyclist && this.Heartbeat >= 120 && !Finished) {
			Singleton<SoundManager>.Instance.PlaySound("HEARTBEAT", true);
			isPlaying = true;
		}
	}

	private void StopHeartBeatSound()
	{
		// This is the exact opposite of the start condition, so the loop stops as soon as the
		// camera leaves this cyclist, the heartbeat drops below 120, or the cyclist finishes.
		if (isPlaying && (this != GameplayController.Instance.GameCamera.CameraFollowedCyclist || this.Heartbeat < 120 || Finished)) {
			Singleton<SoundManager>.Instance.StopSound("HEARTBEAT");
			isPlaying = false;
		}
	}

	private void CheckHeartbeatInOtherCyclists()
	{
		bool activateSound = false;
		foreach (CyclistPlayer c in GameplayController.Instance.PlayerCyclists) {
			if (c.isPlaying) {
				activateSound = true;
			}
		}

		if (activateSound) {
			Singleton<SoundManager>.Instance.PlayMusic("HEARTBEAT", true);
		}
	}

	public void PlaySoundForPassingSummit(EtapeGateData gateData, int aquiredPolkaPoints)
	{
		// A summit sound plays only when polka points were gained. POLKA_2 to POLKA_4 gates use
		// SUMMIT, and POLKA_1 and POLKA_HC gates use SUMMIT_HC.
		if (aquiredPolkaPoints > 0) {
			if (!isPlayingSummitSound1 && (gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_4 || gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_3 || gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_2)) {
				isPlayingSummitSound1 = true;
				Singleton<SoundManager>.Instance.PlaySound("SUMMIT", false);
			} else if (!isPlayingSummitSound2 && (gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_1 || gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_HC)) {
				isPlayingSummitSound2 = true;
				Singleton<SoundManager>.Instance.PlaySound("SUMMIT_HC", false);
			}
		}
	}
}
