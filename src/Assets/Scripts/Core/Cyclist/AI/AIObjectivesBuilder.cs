using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Builds the full objective set for the AI, one AIObjective per AIObjectiveType value, each with
/// its preconditions attached.
/// </summary>
public static class AIObjectivesBuilder {
	
	/// <summary>
	/// Returns a new list on each call, so callers never share objective instances. Every objective
	/// starts with 0 as its second constructor argument.
	/// </summary>
	public static List < AIObjective > GetObjectives () {
		List<AIObjective> list = new List<AIObjective>();
		foreach (AIObjectiveType type in Enum.GetValues(typeof(AIObjectiveType)))
		{
			AIObjective objective = new AIObjective(type, 0);
			CreatePreConditions(objective);
			list.Add(objective);
		}
		return list;
	}

	/// <summary>
	/// Preconditions are lambdas that run when validated, not now, so they see the cyclist's
	/// current state each time. A type with no case here gets no preconditions.
	/// </summary>
	private static void CreatePreConditions(AIObjective objective)
	{
		// Read once and captured by every lambda below, so they keep using this instance even if
		// StatisticsHelper.Instance changes later.
		StatisticsHelper statistics = StatisticsHelper.Instance;
		switch (objective.Type)
		{
			case AIObjectiveType.WIN_THE_YELLOW_JERSEY:
				//The cyclist is the leader.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.IsLeader()));

				// Excludes the current virtual yellow holder, who falls under
				// DEFEND_THE_YELLOW_JERSEY instead.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => !statistics.IsVirtualYellowJersey(c)));

				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsPossibleToGetYellow(c)));
				break;
			
			case AIObjectiveType.DEFEND_THE_YELLOW_JERSEY:
				//The cyclist is the leader.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.IsLeader()));
				
				//He owns the yellow jersey.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsVirtualYellowJersey(c)));
				break;

			case AIObjectiveType.WIN_THE_POLKA_JERSEY:
				// The cyclist is a climber.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Type == CyclistType.CLIMBER));
				
				//It doesn't own the polka jersey.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => !statistics.IsVirtualPolkaJersey(c)));
				
				
				//He has enough points to win.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.HasEnoughRemainingPointsToGetPolka(c)));
				
				// Looks for a polka gate from the cyclist's current x position onward. Map is
				// fetched on every evaluation, not captured.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => GameplayController.Instance.Map.GetNextValidPolkaGate(c.Position.x) != null));
				break;

			case AIObjectiveType.DEFEND_THE_POLKA_JERSEY:
				// The cyclist is a climber.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Type == CyclistType.CLIMBER));
				
				//It owns the polka jersey
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsVirtualPolkaJersey(c)));
				
				// There are polkas yet.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => GameplayController.Instance.Map.GetNextValidPolkaGate(c.Position.x) != null));
				
				//Is possible that other cyclist get more points than he.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsPossibleToLostPolka()));
				break;

			case AIObjectiveType.WIN_THE_GREEN_JERSEY:
				// The cyclist is a sprinter.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Type == CyclistType.SPRINTER));
				
				//It doesn't own the green jersey.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => !statistics.IsVirtualGreenJersey(c)));
				
				//He has enough points to win.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.HasEnoughRemainingPointsToGetGreen(c)));
				break;
			
			case AIObjectiveType.DEFEND_THE_GREEN_JERSEY:
				// The cyclist is a sprinter.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Type == CyclistType.SPRINTER));
				
				//It owns the green jersey.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsVirtualGreenJersey(c)));
				
				//Is possible that other cyclist get more points than he.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsPossibleToLostGreen()));
				break;
			
			case AIObjectiveType.WIN_THE_LAST_ETAPE:
				//El etapa actual es la última.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.CurrentEtapeIsTheLastOne()));
				//La etapa no tiene ganador aun.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => !statistics.CurrentEtapeHasWinner()));
				//Es posible que gane el primer lugar.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsPossibleToGetFirstPlace(c)));
				break;
			
			case AIObjectiveType.WIN_SEVERAL_ETAPES:
				//El ciclista es un rouler o un baroudeur.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Type == CyclistType.ROULEUR || c.data.StaticData.Type == CyclistType.BAROUDEUR));
				//El ciclista ha ganado al menos una etapa.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.EtapesWon > 0));
				//Activacion al azar.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => UnityEngine.Random.Range(0, 100) < 3));
				//La etapa no tiene ganador aun.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => !statistics.CurrentEtapeHasWinner()));
				//Es posible que gane el primer lugar.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsPossibleToGetFirstPlace(c)));
				break;
			
			case AIObjectiveType.BE_TOP_FIVE_YELLOW_JERSEY:
				// The cyclist is a leader.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.IsLeader()));
				//Es posible que gane uno de los 5 primeros lugares.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsPossibleToGetTopFiveYellow(c)));
				break;
			
			case AIObjectiveType.BE_TOP_FIVE_POLKA_JERSEY:
				// The cyclist is a climber.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Type == CyclistType.CLIMBER));
				
				//Tiene la posibilidad de ganar al menos un punto polka adicional
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.HasEnoughRemainingPointsToGetTopFivePolka(c)));
				
				//Aun quedan gates
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => GameplayController.Instance.Map.GetNextValidPolkaGate(c.Position.x) != null));
				break;

			case AIObjectiveType.BE_TOP_FIVE_GREEN_JERSEY:
				// The cyclist is a sprinter.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Type == CyclistType.SPRINTER));
				
				//Tiene la posibilidad de ganar al menos un punto verde adicional
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.HasEnoughRemainingPointsToGetTopFiveGreen(c)));
				break;
			
			case AIObjectiveType.WIN_MATCHING_ETAPE:
				//El ciclista es un rouler o un baroudeur.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Type == CyclistType.ROULEUR || c.data.StaticData.Type == CyclistType.BAROUDEUR));
				//Activacion al azar.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => UnityEngine.Random.Range(0, 100) < 3));
				//La etapa es equivalente con la aptitud del ciclista.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.CurrentEtapeMatches(c)));
				//La etapa no tiene ganador aun.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => !statistics.CurrentEtapeHasWinner()));
				//Es posible que gane el primer lugar.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsPossibleToGetFirstPlace(c)));
				break;

			case AIObjectiveType.WIN_MYTHICAL_ETAPE:
				//El ciclista es un rouler o un baroudeur.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Type == CyclistType.ROULEUR || c.data.StaticData.Type == CyclistType.BAROUDEUR));
				//Activacion al azar.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => UnityEngine.Random.Range(0, 100) < 3));
				//La etapa es mitica.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.CurrentEtapeIsMythical()));
				//La etapa no tiene ganador aun.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => !statistics.CurrentEtapeHasWinner()));
				//Es posible que gane el primer lugar.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsPossibleToGetFirstPlace(c)));
				break;

			case AIObjectiveType.WIN_THE_WHITE_JERSEY:
				//El ciclista tiene menos de 26 años.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Age < 26));
				//El ciclista no posee el maillot blanco.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => !statistics.IsVirtualWhiteJersey(c)));
				//Es posible que gane el maillot blanco.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsPossibleToGetWhite(c)));
				break;

			case AIObjectiveType.DEFEND_THE_WHITE_JERSEY:
				// The cyclist is young.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Age < 26));

				//It owns the white jersey.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsVirtualWhiteJersey(c)));
				break;
			
			case AIObjectiveType.WIN_CURRENT_ETAPE:
				//El ciclista es un rouler o un baroudeur.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Type == CyclistType.ROULEUR || c.data.StaticData.Type == CyclistType.BAROUDEUR));
				//Activacion al azar.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => UnityEngine.Random.Range(0, 100) < 3));
				//La etapa no tiene ganador aun.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => !statistics.CurrentEtapeHasWinner()));
				//Es posible que gane el primer lugar.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsPossibleToGetFirstPlace(c)));
				break;
			
			case AIObjectiveType.BE_TOP_50_YELLOW_JERSEY:
				// The cyclist is a leader.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.IsLeader()));
				//Es posible que gane uno de los 50 primeros lugares.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.IsPossibleToGetTop50Yellow(c)));
				break;
			
			case AIObjectiveType.BE_TOP_50_POLKA_JERSEY:
				// The cyclist is a climber.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Type == CyclistType.CLIMBER));
				
				//Tiene la posibilidad de ganar al menos un punto polka adicional
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.HasEnoughRemainingPointsToGetTop50Polka(c)));
				
				//Aun quedan gates
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => GameplayController.Instance.Map.GetNextValidPolkaGate(c.Position.x) != null));
				break;
			
			case AIObjectiveType.BE_TOP_50_GREEN_JERSEY:
				// The cyclist is a sprinter.
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => c.data.StaticData.Type == CyclistType.SPRINTER));
				
				//Tiene la posibilidad de ganar al menos un punto verde adicional
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => statistics.HasEnoughRemainingPointsToGetTop50Green(c)));
				break;

			case AIObjectiveType.SAVE_ENERGY:
				//El ciclista no esta a punto de ser eliminado
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => !statistics.IsLastOne(c)));
				break;
			case AIObjectiveType.DO_NOT_FINISH_LAST_ONE:
				//No condition, this is a default value
				objective.AddPreCondition(new AIPreCondition((Cyclist c, AIObjective o) => true));
				break;
		}
	}
}
