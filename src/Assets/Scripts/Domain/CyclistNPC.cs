using UnityEngine;
using System.Linq;

/// <summary>
/// AI cyclist. Revalidates its strategy on a timer, and drinks and eats automatically.
/// </summary>
public class CyclistNPC : Cyclist
{
	public CyclistStrategy strategy;

	private float timerControl = 0.0f;
	private float revalidatingTime;
	private float DrinkAndEatTimer = 0.0f;

	public CyclistNPC()
	{
	}

	protected override void Start()
	{
		base.Start();

		int valor = data.TeamData.GetValor();
		// Clamped to 0–9. Valor 0 or less gives 120 s between revalidations, valor 5 gives about
		// 64 s, and valor 9 or more gives 20 s.
		float percMultiplier = (Mathf.Min(10, Mathf.Max(1, 10 - valor)) - 1);
		revalidatingTime = (percMultiplier * 11.111111f) + 20.0f;

		percMultiplier = (Mathf.Min(10, Mathf.Max(1, 10 - data.StaticData.Reactiveness)) - 1);
		// The first revalidation waits 20–40 s: reactiveness 9 or more gives 20 s, and 0 or less
		// gives 40 s.
		timerControl = (percMultiplier * 2.2222223f) + 20.0f;

		if (Singleton<Controller>.Instance.ShouldOptimizePerformance) {
			ShowAnimations(false);
		}
	}

	public override bool DrinkWater()
	{
		// if we still have water to drink, do it and reset all related flags (cooldown etc.)
		if (WaterBottleCount > 0)
		{
			--WaterBottleCount;
			WaterBottleDrinkingTimer = 5.0f;
			// Heartbeat drops by 50 but never below 60: 150 becomes 100, and 100 becomes 60.
			this.Heartbeat = Mathf.Max(this.Heartbeat - 50.0f, 60.0f);
			WaterBottleRequestCooldownTimer = 30.0f;
			return true;
		}

		return false;
	}


	#region CyclistImplementation

	public override void UpdateCyclist(bool fastUpdating)
	{
		if (!GameplayController.Instance.IsPaused())
		{
			base.UpdateCyclist(fastUpdating);
			UpdateNPCDrinkAndEat(fastUpdating);
		}
	}

	protected override void UpdateState(bool fastUpdating)
	{
		base.UpdateState(fastUpdating);

		timerControl -= TimeAccumulator * GameplayController.Instance.GetFastForwardingSpeed();

		if (timerControl < 0.0f) {
			// Adding instead of assigning keeps the overshoot, so the average interval stays at
			// revalidatingTime.
			timerControl += revalidatingTime;

			// revalidate strategy
			RevalidateStrategy();
		}

		if (strategy != null) {
			strategy.Update();
		}
	}

	#endregion

	#region Strategy


	public void RevalidateStrategy()
	{
		strategy = Singleton<AIManager>.Instance.GetStrategy(this);
		strategy.TakeAction();
	}

	#endregion

	private void UpdateNPCDrinkAndEat(bool fastUpdating)
	{
		// The drink/eat timer doesn't advance during fast updates.
		if (fastUpdating) {
			return;
		}

		DrinkAndEatTimer -= TimeAccumulator;
		// Checked every 3 s. Drinks above heartbeat 110 and eats a gel below 8500 energy.
		if (DrinkAndEatTimer <= 0) {
			if (Heartbeat > 110.0f)
				DrinkWater();
			if (VirtualEnergy < 8500.0f)
				EatConsumableGel();

			DrinkAndEatTimer = 3.0f;
		}
	}

	public override int HandleGate(EtapeGateData gateData, float time, CyclistData overrideAssigmentCyclistData = null, int overrideCyclistAssignedId = -1) {
		int points = base.HandleGate(gateData, time, overrideAssigmentCyclistData, overrideCyclistAssignedId);

		// if this cyclist got no points, there are no more points at this gate: reset the target to everyone that was targetting it (they may be one behind)
		// otherwise they might get stuck on an infinite loop where they try to get points from this gate when its actually impossible to get them
		if (gateData.StaticData.Type == EtapeGateType.GATE_TYPE_INTERMEDIATE_SPRINT && !gateData.FlagNoMorePoints) {
			if (aquiredGreenPoints == 0) {
				gateData.FlagNoMorePoints = true;
				var cyclists = GameplayController.Instance.Cyclists;
				foreach (var cyclist in cyclists) {
					if (cyclist is CyclistNPC) {
						var c = (CyclistNPC)cyclist;

						if (c.strategy != null && c.strategy is AICyclistStrategy) {
							var strategy = (AICyclistStrategy)c.strategy;
							if (strategy.Poi != null && strategy.Poi is Gate) {
								var gate = (Gate)strategy.Poi;

								if (object.ReferenceEquals(gate.Data, gateData)) {
									strategy.Poi = null;
									// The NPCs' strategies lose their target, and they fall back
									// to riding along until the next revalidation.
									cyclist.State = new CyclistRideAlongState();
								}
							}
						}
					}
				}
			}
		}

		if (!gateData.FlagNoMorePoints) {
			// if this cyclist got no points, there are no more points at this gate: reset the target to everyone that was targetting it (they may be one behind)
			// otherwise they might get stuck on an infinite loop where they try to get points from this gate when its actually impossible to get them
			if (gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_1
				|| gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_2
				|| gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_3
				|| gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_4
				|| gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_HC)
			{
				if (aquiredPolkaPoints == 0) {
					gateData.FlagNoMorePoints = true;
					var cyclists = GameplayController.Instance.Cyclists;
					foreach (var cyclist in cyclists) {
						if (cyclist is CyclistNPC) {
							var c = (CyclistNPC)cyclist;

							if (c.strategy != null && c.strategy is AICyclistStrategy) {
								var strategy = (AICyclistStrategy)c.strategy;
								if (strategy.Poi != null && strategy.Poi is Gate) {
									var gate = (Gate)strategy.Poi;

									if (object.ReferenceEquals(gate.Data, gateData)) {
										strategy.Poi = null;
										cyclist.State = new CyclistRideAlongState();
									}
								}
							}
						}
					}
				}
			}
		}

		return points;
	}
}
