/*
 * Tracks the achieved, claimed and shown flags of one challenge and saves them as JSON. Each flag
 * switches on only once, claiming needs achievement first, and only Reset or LoadFromJson can
 * clear the flags.
 */
using System.Collections;
using System.Collections.Generic;

public class Challenge {
	
	public ChallengeStaticData ChallengeStaticData;

	private bool isAchieved;
	private bool isClaimed;
	private bool isShown;

	public Challenge (ChallengeStaticData data) {
		ChallengeStaticData = data;
	}

	public bool IsAchieved() {
		return isAchieved;
	}

	public void Achieve() {
		// Only the first achievement raises both the tour and stage counters; later calls do
		// nothing.
		if (!isAchieved)
		{
			isAchieved = true;

			Dictionary<string, string> parameters = new Dictionary<string, string> ();
			parameters.Add ("challenge_ID", ChallengeStaticData.TitlePrepared);
			Singleton<FlurryDataHelper>.Instance.TourChallengesAcquired++;
			Singleton<FlurryDataHelper>.Instance.StageChallengesAcquired++;
		}
	}

	public bool IsClaimed() {
		return isClaimed;
	}

	public void Claim() {
		// A claim made before the challenge is achieved is ignored without any error.
		if (!isClaimed && isAchieved) {
			isClaimed = true;
		}
	}

	public bool IsShown() {
		return isShown;
	}

	public void Shown(int teamId = -1) {
		if (!isShown)
		{
			isShown = true;
		}
	}

	public string SaveToJson() {
		Hashtable parameters = new Hashtable();
		
		// Booleans are stored as the strings "True" or "False", which bool.Parse reads back in
		// LoadFromJson.
		parameters["isAchieved"] = "" + isAchieved;
		parameters["isClaimed"] = "" + isClaimed;
		parameters["isShown"] = "" + isShown;
		
		return MiniJSON.JsonEncode(parameters);
	}
	
	public void LoadFromJson(string json) {
		Hashtable parameters = (Hashtable)MiniJSON.JsonDecode(json);
		
		isAchieved = bool.Parse((string)parameters["isAchieved"]);
		isClaimed = bool.Parse((string)parameters["isClaimed"]);
		isShown = bool.Parse((string)parameters["isShown"]);
	}

	public void Reset() {
		isAchieved = false;
		isClaimed = false;
		isShown = false;
	}
}
