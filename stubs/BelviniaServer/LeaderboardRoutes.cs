// Stand-in for the game's server (BelviNia): leaderboards, scores and ranks (LeaderboardServices).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace BelviniaServer
{
	public partial class BelviniaServerHost
	{
		private void AddLeaderboardRoutes()
		{
			On("POST", "/leaderboard", true, CreateLeaderboard);
			On("POST", "/leaderboard/score", true, PostScore);
			On("GET", "/leaderboard", true, GetLeaderboards);
			On("GET", "/leaderboard/score/count", true, GetScoreCount);
			On("GET", "/leaderboard/score", true, GetScores);
			On("GET", "/leaderboard/score/oauthIdlist", true, GetScoresByProvider);
		}

		private Board FindBoard(string id)
		{
			foreach (Board board in state.Boards)
			{
				if (board.Id == id)
				{
					return board;
				}
			}
			return null;
		}

		private Board AddBoard(string id, string appId, string name, string sortOrder, bool worseScoresAllowed, bool isVisible, JsonArray names)
		{
			Board board = new Board();
			board.Id = id;
			board.AppId = appId;
			board.Name = name;
			board.SortOrder = sortOrder;
			board.WorseScoresAllowed = worseScoresAllowed;
			board.IsVisible = isVisible;
			board.Names = names;
			board.Created = Now;
			board.Updated = Now;
			state.Boards.Add(board);
			return board;
		}

		// the scores best first ("asc": the lowest value is best), the earliest first among equal values
		private static List<ScoreEntry> Ranked(Board board)
		{
			List<ScoreEntry> ranked = new List<ScoreEntry>(board.Scores);
			ranked.Sort((a, b) =>
			{
				int order = board.SortOrder == "desc" ? b.Value.CompareTo(a.Value) : a.Value.CompareTo(b.Value);
				return order != 0 ? order : a.Posted.CompareTo(b.Posted);
			});
			return ranked;
		}

		private JsonObject ScoreJson(ScoreEntry entry, int rank)
		{
			return new JsonObject
			{
				["account_id"] = entry.AccountId,
				["account_name"] = NameOf(entry.AccountId),
				["rank"] = rank,
				["value"] = entry.Value
			};
		}

		// POST /leaderboard: app_id, sort_order, worse_scores_allowed, is_visible, names [{locale, content}]
		private Reply CreateLeaderboard(Request r)
		{
			string appId = r.Arg("app_id");
			string sortOrder = r.Arg("sort_order") ?? "asc";
			if (appId == null || !state.Apps.ContainsKey(appId))
			{
				return Fail(404, "no application " + appId);
			}
			if (sortOrder != "asc" && sortOrder != "desc")
			{
				return Fail(400, "sort_order is asc or desc");
			}
			JsonArray names = (JsonArray)r.List("names").DeepClone();
			string name = names.Count > 0 ? Field(names[0], "content") : string.Empty;
			Board board = AddBoard(NewId(), appId, name, sortOrder, r.BoolArg("worse_scores_allowed", true), r.BoolArg("is_visible", true), names);
			return Ok(new JsonObject { ["leaderboard_id"] = board.Id });
		}

		// POST /leaderboard/score: leaderboard_id, value; one score per account, kept when better (or always if worse ones are allowed)
		private Reply PostScore(Request r)
		{
			long value;
			Board board = FindBoard(r.Arg("leaderboard_id"));
			if (board == null)
			{
				return Fail(404, "no leaderboard " + r.Arg("leaderboard_id"));
			}
			if (!long.TryParse(r.Arg("value"), out value))
			{
				return Fail(400, "value must be an integer");
			}
			ScoreEntry entry = board.Scores.Find(e => e.AccountId == r.Account.Id);
			if (entry == null)
			{
				entry = new ScoreEntry();
				entry.AccountId = r.Account.Id;
				entry.Value = value;
				entry.Posted = Now;
				board.Scores.Add(entry);
			}
			else if (board.WorseScoresAllowed || (board.SortOrder == "desc" ? value > entry.Value : value < entry.Value))
			{
				entry.Value = value;
				entry.Posted = Now;
			}
			board.Updated = Now;
			return Ok(true);
		}

		// GET /leaderboard?ids=a,b: leaderboards by id, by application id or by name; limit, offset, locale
		private Reply GetLeaderboards(Request r)
		{
			List<string> ids = Ids(r.Arg("ids"));
			string locale = r.Arg("locale");
			List<Board> found = state.Boards.FindAll(b => ids.Contains(b.Id) || ids.Contains(b.AppId) || ids.Contains(b.Name));
			JsonArray list = new JsonArray();
			foreach (Board board in Page(found, r))
			{
				string name = board.Name;
				foreach (JsonNode localized in board.Names)
				{
					if (locale != null && Field(localized, "locale") == locale)
					{
						name = Field(localized, "content");
					}
				}
				list.Add(new JsonObject
				{
					["update_time"] = Time(board.Updated),
					["name"] = name,
					["creation_time"] = Time(board.Created),
					["app_id"] = board.AppId,
					["leaderboard_id"] = board.Id,
					["sort_order"] = board.SortOrder,
					["score_count"] = board.Scores.Count,
					["object_status"] = 1,
					["is_visible"] = board.IsVisible,
					["worse_scores_accepted"] = board.WorseScoresAllowed,
					["names"] = board.Names.DeepClone()
				});
			}
			return Ok(list);
		}

		private Reply GetScoreCount(Request r)
		{
			Board board = FindBoard(r.Arg("leaderboard_id"));
			if (board == null)
			{
				return Fail(404, "no leaderboard " + r.Arg("leaderboard_id"));
			}
			return Ok(new JsonObject { ["data"] = board.Scores.Count });
		}

		// GET /leaderboard/score?leaderboard_id=X[&account_id=a,b][&limit=][&offset=]: ranked scores
		private Reply GetScores(Request r)
		{
			Board board = FindBoard(r.Arg("leaderboard_id"));
			if (board == null)
			{
				return Fail(404, "no leaderboard " + r.Arg("leaderboard_id"));
			}
			List<string> accounts = Ids(r.Arg("account_id"));
			List<ScoreEntry> ranked = Ranked(board);
			List<JsonObject> found = new List<JsonObject>();
			for (int i = 0; i < ranked.Count; i++)
			{
				if (accounts.Count == 0 || accounts.Contains(ranked[i].AccountId))
				{
					found.Add(ScoreJson(ranked[i], i + 1));
				}
			}
			return Ok(new JsonArray(Page(found, r).ToArray()));
		}

		// GET /leaderboard/score/oauthIdlist?leaderboard_id=&provider_name=&oauth_account_id_list=a,b: ranked scores of those users
		private Reply GetScoresByProvider(Request r)
		{
			Board board = FindBoard(r.Arg("leaderboard_id"));
			if (board == null)
			{
				return Fail(404, "no leaderboard " + r.Arg("leaderboard_id"));
			}
			List<string> userIds = Ids(r.Arg("oauth_account_id_list"));
			string provider = r.Arg("provider_name");
			List<ScoreEntry> ranked = Ranked(board);
			JsonArray list = new JsonArray();
			for (int i = 0; i < ranked.Count; i++)
			{
				Account account = state.Accounts[ranked[i].AccountId];
				if (account.Provider == provider && userIds.Contains(account.ProviderUserId))
				{
					list.Add(ScoreJson(ranked[i], i + 1));
				}
			}
			return Ok(list);
		}
	}
}
