/*
 * Stores a bike's upgrade level for each of five parts and the four stats built from those levels.
 * Levels are kept zero-based in a five-slot array. Each method that changes them (IncreaseLevel,
 * both AssignDifferentLevels overloads, LoadFromJson and Reset) ends in RecalculateBikeParams,
 * which rebuilds the stats from the part tables in BikeStaticData. The stat fields are only
 * current after one of these calls. When the changed instance is the player's own bike, the bike
 * challenges are checked as well.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BikeData {

	private const int BIKE_PARTS_QUANTITY = 5;

	private int _stamina;
	private int _speed;
	private int _cardio;
	private int _strenght;

	/// <summary>
	/// Zero-based level for each part, indexed by BikePartType cast to int.
	/// </summary>
	private int[] _currentLevels = new int[BIKE_PARTS_QUANTITY];

	public BikeData() {

	}

	//============ PROPERTIES ===============================================
	public int Stamina{
		get {
			return _stamina;
		}
	}

	public int Speed {
		get {
			return _speed;
		}
	}

	public int Cardio {
		get {
			return _cardio;
		}
	}

	public int Strenght {
		get {
			return _strenght;
		}
	}

	//============ METHODS ===============================================

	public int GetCurrentLevel (BikePartType part) {
		// Stored levels are zero-based, so a stored 2 is reported as level 3.
		return _currentLevels[(int)part] + 1;
	}

	public int[] GetCurrentLevels() {
		// Returns the live array, so writes by the caller change this bike's levels without
		// recalculating the stats.
		return _currentLevels;
	}

	/// <summary>
	/// Increases the level of a certain part by +1.
	/// </summary>
	/// <returns>returns the current level after increasing it.</returns>
	/// <param name="type">Part type you want to increase</param>
	public int IncreaseLevel(BikePartType type, int toLevel = -1) {
		int index = (int)type;

		// A toLevel of 0 or below, including the default -1, means increment. For example, a
		// stored 2 with toLevel -1 becomes 3, and the method returns 4.
		_currentLevels[index] = toLevel > 0 ? toLevel : _currentLevels[index] + 1;

		// The stats are rebuilt before the challenge check so it sees the new values. The check
		// runs only when this very instance is the player's bike.
		RecalculateBikeParams();

		//Check challenges
		if(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData == this)
			Singleton<GameDataManager>.Instance.BikeStaticData.CheckBikeRelatedChallenges(this);

		return _currentLevels[index] + 1;
	}

	//soma os valores de todas as peças no nível atual para obter os atributos do player
	public void RecalculateBikeParams() {
		_stamina = 0;
		_speed = 0;
		_cardio = 0;
		_strenght = 0;
		
		for(int i = 0; i < BIKE_PARTS_QUANTITY; i++) {
			List<BikePart> typeParts = Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeParts ((BikePartType)i);
			
			// The bound is inclusive and the stats are cumulative: a stored 2 adds part entries 0,
			// 1 and 2. Levels beyond the end of the list add nothing more.
			for(int j = 0; j <= _currentLevels[i]; j++) {
				if(j < typeParts.Count) {
					BikePart part = typeParts[j];
					
					_stamina += part.Stamina;
					_speed += part.Speed;
					_cardio += part.Cardio;
					_strenght += part.Strenght;
				}
			}
		}
	}

	public void AssignDifferentLevels(int[] levels) {
		// Keeps a reference to the caller's array. It needs at least five slots, or the
		// recalculation indexes past its end.
		_currentLevels = levels;
		
		//Check challenges
		if(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData == this)
			Singleton<GameDataManager>.Instance.BikeStaticData.CheckBikeRelatedChallenges(this);
		
		RecalculateBikeParams();
	}

	public void AssignDifferentLevels(int allLevelsUpgradeValue) {
		_currentLevels = new int[BIKE_PARTS_QUANTITY];

		for (int i = 0; i < BIKE_PARTS_QUANTITY && i < _currentLevels.Length; i++) {
			_currentLevels[i] = allLevelsUpgradeValue;
		}
		
		//Check challenges
		if(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData == this)
			Singleton<GameDataManager>.Instance.BikeStaticData.CheckBikeRelatedChallenges(this);
		
		RecalculateBikeParams();
	}

	public string SaveToJson() {
		Hashtable parameters = new Hashtable();
		
		for (int i = 0; i < BIKE_PARTS_QUANTITY; i++) {
			parameters["LEVEL_OF_PART_" + i] = _currentLevels[i].ToString();
		}

		return MiniJSON.JsonEncode(parameters);
    }

    public void LoadFromJson(string json) {
		Hashtable parameters = (Hashtable)MiniJSON.JsonDecode(json);

		for (int i = 0; i < BIKE_PARTS_QUANTITY; i++) {
			// Each value must be a string, as SaveToJson writes it. A missing key makes int.Parse
			// throw.
			_currentLevels[i] = int.Parse((string)parameters["LEVEL_OF_PART_" + i]);
		}

		RecalculateBikeParams();
	}

	public void Reset () {
		for (int i = 0; i < BIKE_PARTS_QUANTITY; i++) {
			_currentLevels[i] = 0;
		}
		
		// Stats are not zero after a reset, because level 0 still includes each part's first
		// entry.
		RecalculateBikeParams();
	}

	public int GetQuantStars() {
		int actualStats = Stamina + Speed + Cardio + Strenght;
		int maxStats = Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STAMINA + Singleton<GameDataManager>.Instance.BikeStaticData.MAX_SPEED + Singleton<GameDataManager>.Instance.BikeStaticData.MAX_CARDIO + Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STRENGHT;;

		// Scales the total stats to stars and rounds any fraction up. With a maximum of 200, a
		// total of 50 gives 1.0 and 1 star, while 51 gives 1.02 and 2 stars.
		float percent = ((float)actualStats * 4) / (float)maxStats;
		return (int)Mathf.Ceil(percent);
	}
}
