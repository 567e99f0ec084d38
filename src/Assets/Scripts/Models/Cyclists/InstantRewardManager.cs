// Coins won on the spot when a player's rider crosses a sprint, a climb or the finish line among the first riders.
public static class InstantRewardManager
{
	// coins by rank at the gate (index 0 is the first)
	public static readonly int[] COINS_FOR_RANK = { 50, 30, 20 };

	public static void CheckRewardCrossingGate(CyclistPlayer cyclist, int rank, EtapeGateData gateData)
	{
		EtapeGateType type = gateData.StaticData.Type;
		if (GameplayController.Instance.IsTutorial || type == EtapeGateType.NONE || type == EtapeGateType.GATE_TYPE_START_LINE || type == EtapeGateType.GATE_TYPE_RESTOCK)
		{
			return;
		}

		if (rank < 1 || rank > COINS_FOR_RANK.Length)
		{
			return;
		}

		int coins = COINS_FOR_RANK[rank - 1];
		Singleton<GameDataManager>.Instance.PlayerStateData.Money += coins;
		GameplayUI.Instance.ShowInstantReward(cyclist, coins);
	}
}
