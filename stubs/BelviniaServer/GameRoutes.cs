// Stand-in for the game's server (BelviNia): turn-based matches (TurnBasedGameServices) and the tournaments
// (the tournament file by the server's time, in the JSON form SaveHelper.LoadStaticTournamentsData reads, with a
// leaderboard per tournament whose id is its leaderboard_tag).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace BelviniaServer
{
	public partial class BelviniaServerHost
	{
		// a tournament lasts a week, from Monday 00:00 (server time, UTC)
		private static readonly TimeSpan TournamentLength = TimeSpan.FromDays(7);

		// the stages (EtapeTourId) the tournaments take turns on
		private const int TournamentStages = 8;

		private void AddGameRoutes()
		{
			On("GET", "/tbg/gamedata/get", true, GetGameData);
			On("GET", "/tbg/profiledata/get", true, GetProfileData);
			On("POST", "/tbg/rewardplayer", true, RewardPlayer);
			On("GET", "/tbg/match/list", true, GetMatchList);
			On("GET", "/tbg/match/info", true, GetMatchInfo);
			On("POST", "/tbg/match/create", true, CreateMatch);
			On("POST", "/tbg/match/startturn", true, StartTurn);
			On("POST", "/tbg/match/endturn", true, EndTurn);
			On("GET", "/tournament/config", false, r => Raw(Tournaments().ToJsonString()));
		}

		// The tournaments of the last, the current and the next week; each gets its leaderboard (best score highest).
		private JsonArray Tournaments()
		{
			DateTime now = Now;
			DateTime monday = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
			JsonArray list = new JsonArray();
			for (int week = -1; week <= 1; week++)
			{
				DateTime start = monday.AddDays(7 * week);
				DateTime end = start + TournamentLength;
				int number = (int)((start - new DateTime(2014, 1, 6)).TotalDays / 7);
				string tag = "tournament_" + start.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
				if (FindBoard(tag) == null)
				{
					AddBoard(tag, state.GameAppId, tag, "desc", false, true, new JsonArray());
				}
				list.Add(new JsonObject
				{
					["names"] = new JsonArray
					{
						new JsonObject { ["language"] = "English", ["name"] = "Weekly Cup " + number },
						new JsonObject { ["language"] = "French", ["name"] = "Coupe de la semaine " + number }
					},
					["leaderboard_tag"] = tag,
					["start_date"] = start.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture),
					["end_date"] = end.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture),
					["etape_id"] = 1 + number % TournamentStages,
					["participation_rewards"] = new JsonArray
					{
						new JsonObject { ["nbparticipations"] = 1, ["reward_amount"] = 1000 },
						new JsonObject { ["nbparticipations"] = 5, ["reward_amount"] = 2500 },
						new JsonObject { ["nbparticipations"] = 10, ["reward_amount"] = 5000 }
					},
					["prizes"] = new JsonArray
					{
						new JsonObject { ["rank"] = 1, ["higher_rank"] = 1, ["lower_rank"] = 1, ["reward_amount"] = 50000 },
						new JsonObject { ["rank"] = 2, ["higher_rank"] = 2, ["lower_rank"] = 10, ["reward_amount"] = 20000 },
						new JsonObject { ["rank"] = 3, ["higher_rank"] = 11, ["lower_rank"] = 100, ["reward_amount"] = 5000 }
					},
					// hard, medium, easy: difficulty_rank 1, 2, 3 (TournamentMatchmakingPanel.SetDifficulty)
					["difficulty_matchmaking_levels"] = new JsonArray
					{
						Difficulty(1, 0, 10, 10, 0, 1500, 800, 800, 500),
						Difficulty(2, 10, 50, 10, 10, 1000, 500, 500, 300),
						Difficulty(3, 50, 100, 0, 10, 500, 250, 250, 150)
					}
				});
			}
			return list;
		}

		// Where the tournament file is and its MD5 (lower-case hex of its UTF-8 bytes): the game data's tournaments_file,
		// which BelviniaManager reads through TurnBasedGameServices.GetTournament
		private JsonObject TournamentFile()
		{
			byte[] file = Encoding.UTF8.GetBytes(Tournaments().ToJsonString());
			string md5 = Convert.ToHexString(MD5.HashData(file)).ToLowerInvariant();
			return new JsonObject { ["file_url"] = "/tournament/config", ["md5"] = md5 };
		}

		private static JsonObject Difficulty(int rank, int top, int bottom, int above, int below, int yellow, int green, int polka, int white)
		{
			return new JsonObject
			{
				["difficulty_rank"] = rank,
				["top_range"] = top,
				["bottom_range"] = bottom,
				["above_percent"] = above,
				["below_percent"] = below,
				["yellow_reward"] = yellow,
				["green_reward"] = green,
				["polka_reward"] = polka,
				["white_reward"] = white
			};
		}

		// GET /tbg/gamedata/get: the tournaments, numbered, and the tournament file (address and MD5)
		private Reply GetGameData(Request r)
		{
			JsonArray list = new JsonArray();
			JsonArray tournaments = Tournaments();
			for (int i = 0; i < tournaments.Count; i++)
			{
				list.Add(new JsonObject
				{
					["tournament_id"] = i,
					["leaderboard_tag"] = Field(tournaments[i], "leaderboard_tag"),
					["start_date"] = Field(tournaments[i], "start_date"),
					["end_date"] = Field(tournaments[i], "end_date"),
					["etape_id"] = tournaments[i]["etape_id"].DeepClone()
				});
			}
			return Ok(new JsonObject { ["tournaments"] = list, ["tournaments_file"] = TournamentFile() });
		}

		private JsonObject ProfileData(Account account)
		{
			JsonObject money = new JsonObject();
			foreach (KeyValuePair<string, int> currency in account.Money)
			{
				money[currency.Key] = currency.Value;
			}
			return new JsonObject { ["account_id"] = account.Id, ["xp"] = account.Xp, ["money"] = money };
		}

		private Reply GetProfileData(Request r)
		{
			return Ok(ProfileData(r.Account));
		}

		// POST /tbg/rewardplayer: xp, money {currency: amount}
		private Reply RewardPlayer(Request r)
		{
			int amount;
			r.Account.Xp += r.IntArg("xp", 0);
			JsonObject money = r.Node("money") as JsonObject;
			if (money != null)
			{
				foreach (KeyValuePair<string, JsonNode> currency in money)
				{
					if (int.TryParse(Field(money, currency.Key), out amount))
					{
						int held;
						r.Account.Money.TryGetValue(currency.Key, out held);
						r.Account.Money[currency.Key] = held + amount;
					}
				}
			}
			return Ok(ProfileData(r.Account));
		}

		private JsonObject MatchJson(MatchItem match)
		{
			JsonArray turns = new JsonArray();
			foreach (MatchTurn turn in match.Turns)
			{
				turns.Add(new JsonObject
				{
					["player_id"] = turn.PlayerId,
					["start_time"] = Time(turn.Started),
					["end_time"] = turn.Ended == DateTime.MinValue ? null : Time(turn.Ended),
					["app_specific_data"] = turn.AppSpecificData == null ? null : turn.AppSpecificData.DeepClone()
				});
			}
			return new JsonObject
			{
				["match_id"] = match.Id,
				["tournament"] = match.Tournament,
				["host_id"] = match.HostId,
				["min_players"] = match.MinPlayers,
				["max_players"] = match.MaxPlayers,
				["host_preferred_team"] = match.HostPreferredTeam,
				["is_open"] = match.IsOpen,
				["state"] = match.State,
				["turn_player_id"] = match.TurnPlayerId,
				["creation_time"] = Time(match.Created),
				["app_specific_data"] = match.AppSpecificData == null ? null : match.AppSpecificData.DeepClone(),
				["turns"] = turns
			};
		}

		// GET /tbg/match/list?TournamentID=n: the matches of the tournament the session's account hosts or played in
		private Reply GetMatchList(Request r)
		{
			int tournament = r.IntArg("TournamentID", -1);
			JsonArray list = new JsonArray();
			foreach (MatchItem match in state.Matches)
			{
				if (match.Tournament == tournament && (match.HostId == r.Account.Id || match.Turns.Exists(t => t.PlayerId == r.Account.Id)))
				{
					list.Add(MatchJson(match));
				}
			}
			return Ok(list);
		}

		private MatchItem FindMatch(Request r)
		{
			int id = r.IntArg("match_id", -1);
			return state.Matches.Find(m => m.Id == id);
		}

		private Reply GetMatchInfo(Request r)
		{
			MatchItem match = FindMatch(r);
			return match == null ? Fail(404, "no match " + r.Arg("match_id")) : Ok(MatchJson(match));
		}

		// POST /tbg/match/create: min_players, max_players, host_preferred_team, tournament, is_open, app_specific_data
		private Reply CreateMatch(Request r)
		{
			MatchItem match = new MatchItem();
			match.Id = state.Matches.Count + 1;
			match.Tournament = r.IntArg("tournament", -1);
			match.HostId = r.Account.Id;
			match.MinPlayers = r.IntArg("min_players", 1);
			match.MaxPlayers = r.IntArg("max_players", 1);
			match.HostPreferredTeam = r.Arg("host_preferred_team");
			match.IsOpen = r.BoolArg("is_open", false);
			match.AppSpecificData = r.Node("app_specific_data") == null ? null : r.Node("app_specific_data").DeepClone() as JsonObject;
			match.Created = Now;
			if (match.MinPlayers < 1 || match.MaxPlayers < match.MinPlayers)
			{
				return Fail(400, "min_players and max_players are wrong");
			}
			state.Matches.Add(match);
			return Ok(MatchJson(match));
		}

		// POST /tbg/match/startturn: match_id, player_id
		private Reply StartTurn(Request r)
		{
			MatchItem match = FindMatch(r);
			if (match == null)
			{
				return Fail(404, "no match " + r.Arg("match_id"));
			}
			if (match.State == "finished" || match.TurnPlayerId != null)
			{
				return Fail(409, "the match is " + (match.State == "finished" ? "finished" : "in a turn"));
			}
			MatchTurn turn = new MatchTurn();
			turn.PlayerId = r.Arg("player_id") ?? r.Account.Id;
			turn.Started = Now;
			match.Turns.Add(turn);
			match.TurnPlayerId = turn.PlayerId;
			match.State = "playing";
			return Ok(MatchJson(match));
		}

		// POST /tbg/match/endturn: match_id, player_id, app_specific_data {score, time_ms}; the match ends after max_players turns
		private Reply EndTurn(Request r)
		{
			MatchItem match = FindMatch(r);
			if (match == null)
			{
				return Fail(404, "no match " + r.Arg("match_id"));
			}
			string player = r.Arg("player_id") ?? r.Account.Id;
			MatchTurn turn = match.Turns.Find(t => t.PlayerId == player && t.Ended == DateTime.MinValue);
			if (turn == null)
			{
				return Fail(409, "no turn started by " + player);
			}
			turn.Ended = Now;
			turn.AppSpecificData = r.Node("app_specific_data") == null ? null : r.Node("app_specific_data").DeepClone() as JsonObject;
			match.TurnPlayerId = null;
			if (match.Turns.Count >= match.MaxPlayers)
			{
				match.State = "finished";
			}
			return Ok(MatchJson(match));
		}
	}
}
