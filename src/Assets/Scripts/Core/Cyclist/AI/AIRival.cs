//This interface is used to provide some methods to retrieve an AI's rival<br>
public interface AIRival {
	/**
	* Asks if the AI's rival is in offensive mode (ie attack or sprint)
	*/
    bool IsOffensive();
	/**
	* Asks if a Cyclist is the leader of the AI's rival.
	* @param c The Cyclist object from which we want to know if it's its rival's leader.
	*/
	bool IsLeaderFromCyclist(Cyclist c);
	/// <summary>
	/// Unlike IsOffensive, which covers an attack or sprint under way, this asks about an attack
	/// still to come.
	/// </summary>
	bool IsPreparingToAttack();
}
