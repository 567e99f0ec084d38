// Stand-in for the game's server (BelviNia): applications with their members, and achievements
// (ApplicationServices, AchievementServices).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace BelviniaServer
{
	public partial class BelviniaServerHost
	{
		private void AddApplicationRoutes()
		{
			On("POST", "/application", true, RegisterApplication);
			On("PUT", "/application/([^/]+)", true, UpdateApplication);
			On("POST", "/application/([^/]+)/member", true, AddMember);
			On("PUT", "/application/([^/]+)/member/([^/]+)", true, UpdateMember);
			On("DELETE", "/application/([^/]+)/member/([^/]+)", true, DeleteMember);
			On("PUT", "/application/([^/]+)/master/([^/]+)", true, PromoteMember);
			On("GET", "/applications", true, GetApplications);
			On("POST", "/achievement", true, CreateAchievement);
			On("PUT", "/achievement", true, UpdateAchievement);
			On("POST", "/achievement/unlock", true, r => LockAchievement(r, true));
			On("POST", "/achievement/lock", true, r => LockAchievement(r, false));
			On("DELETE", "/achievement", true, DeleteAchievement);
			On("GET", "/achievement_list", true, GetAchievements);
		}

		private static AppMember MemberOf(App app, string accountId)
		{
			return app.Members.Find(m => m.AccountId == accountId);
		}

		// the application of the path, when the session's account may manage it (its master or an administrator)
		private Reply ManagedApp(Request r, out App app)
		{
			if (!state.Apps.TryGetValue(r.Part(1), out app))
			{
				return Fail(404, "no application " + r.Part(1));
			}
			AppMember member = MemberOf(app, r.Account.Id);
			if (member == null || (member.Role != "master" && member.Role != "administrator"))
			{
				return Fail(403, "not a manager of application " + app.Id);
			}
			return null;
		}

		// The member named by the path's third part, in an application the session's account manages.
		private Reply ManagedMember(Request r, out App app, out AppMember member)
		{
			member = null;
			Reply refused = ManagedApp(r, out app);
			if (refused != null)
			{
				return refused;
			}
			member = MemberOf(app, r.Part(2));
			return member == null ? Fail(404, "no member " + r.Part(2)) : null;
		}

		private AppMember AddMember(App app, string accountId, string role)
		{
			AppMember member = new AppMember();
			member.AccountId = accountId;
			member.Role = role;
			member.Created = Now;
			member.Updated = Now;
			app.Members.Add(member);
			return member;
		}

		// POST /application: name, description, platform, [stage]; the session's account becomes its master
		private Reply RegisterApplication(Request r)
		{
			App app = new App();
			app.Name = r.Arg("name");
			app.Description = r.Arg("description");
			app.Platform = r.Arg("platform");
			app.Stage = r.Arg("stage");
			if (string.IsNullOrEmpty(app.Name) || string.IsNullOrEmpty(app.Platform))
			{
				return Fail(400, "name and platform are required");
			}
			app.Id = NewId();
			app.ApiKey = NewId();
			app.SecretKey = NewId();
			app.OwnerId = r.Account.Id;
			app.Created = Now;
			app.Updated = Now;
			AddMember(app, r.Account.Id, "master");
			state.Apps[app.Id] = app;
			return Ok(new JsonObject { ["api_key"] = app.ApiKey, ["secret_key"] = app.SecretKey, ["app_id"] = app.Id });
		}

		private Reply UpdateApplication(Request r)
		{
			App app;
			Reply refused = ManagedApp(r, out app);
			if (refused != null)
			{
				return refused;
			}
			app.Name = r.Arg("name") ?? app.Name;
			app.Description = r.Arg("description") ?? app.Description;
			app.Platform = r.Arg("platform") ?? app.Platform;
			app.Updated = Now;
			return Ok(true);
		}

		// POST /application/{app}/member: role, account_id or email_address
		private Reply AddMember(Request r)
		{
			App app;
			Reply refused = ManagedApp(r, out app);
			if (refused != null)
			{
				return refused;
			}
			Account account = null;
			string accountId = r.Arg("account_id");
			if (accountId != null)
			{
				state.Accounts.TryGetValue(accountId, out account);
			}
			else if (r.Arg("email_address") != null)
			{
				account = FindByEmail(r.Arg("email_address"));
			}
			if (account == null)
			{
				return Fail(404, "no such account");
			}
			if (string.IsNullOrEmpty(r.Arg("role")))
			{
				return Fail(400, "role is required");
			}
			AppMember member = MemberOf(app, account.Id) ?? AddMember(app, account.Id, null);
			member.Role = r.Arg("role");
			member.Updated = Now;
			return Ok(true);
		}

		private Reply UpdateMember(Request r)
		{
			App app;
			AppMember member;
			Reply refused = ManagedMember(r, out app, out member);
			if (refused != null)
			{
				return refused;
			}
			member.Role = r.Arg("member_role") ?? member.Role;
			member.Updated = Now;
			return Ok(true);
		}

		private Reply DeleteMember(Request r)
		{
			App app;
			AppMember member;
			Reply refused = ManagedMember(r, out app, out member);
			if (refused != null)
			{
				return refused;
			}
			app.Members.Remove(member);
			return Ok(true);
		}

		// PUT /application/{app}/master/{account}: the member becomes the master, the former master an administrator
		private Reply PromoteMember(Request r)
		{
			App app;
			AppMember member;
			Reply refused = ManagedMember(r, out app, out member);
			if (refused != null)
			{
				return refused;
			}
			foreach (AppMember other in app.Members)
			{
				if (other.Role == "master")
				{
					other.Role = "administrator";
					other.Updated = Now;
				}
			}
			member.Role = "master";
			member.Updated = Now;
			app.OwnerId = member.AccountId;
			return Ok(true);
		}

		// GET /applications: the applications the session's account is a member of
		private Reply GetApplications(Request r)
		{
			JsonArray list = new JsonArray();
			foreach (App app in state.Apps.Values)
			{
				if (MemberOf(app, r.Account.Id) == null)
				{
					continue;
				}
				JsonArray members = new JsonArray();
				foreach (AppMember member in app.Members)
				{
					members.Add(new JsonObject
					{
						["update_time"] = Time(member.Updated),
						["creation_time"] = Time(member.Created),
						["account_id"] = member.AccountId,
						["member_role"] = member.Role
					});
				}
				list.Add(new JsonObject
				{
					["update_time"] = Time(app.Updated),
					["description"] = app.Description,
					["creation_time"] = Time(app.Created),
					["app_id"] = app.Id,
					["account_id"] = app.OwnerId,
					["logo_id"] = null,
					["platform"] = app.Platform,
					["secret_key"] = app.SecretKey,
					["api_key"] = app.ApiKey,
					["name"] = app.Name,
					["object_status"] = 1,
					["members"] = members
				});
			}
			return Ok(list);
		}

		private AchievementItem FindAchievement(string appId, string code)
		{
			return state.Achievements.Find(a => a.AppId == appId && a.Code == code);
		}

		private void SetAchievement(AchievementItem achievement, Request r)
		{
			achievement.Code = r.Arg("achievement_code") ?? achievement.Code;
			achievement.Titles = (JsonArray)r.List("title").DeepClone();
			achievement.DescriptionsBefore = (JsonArray)r.List("description_before").DeepClone();
			achievement.DescriptionsAfter = (JsonArray)r.List("description_after").DeepClone();
			achievement.Value = r.IntArg("value", achievement.Value);
			achievement.IsHidden = r.BoolArg("is_hidden", achievement.IsHidden);
		}

		// POST /achievement: app_id, achievement_code, title, description_before, description_after, value, is_hidden
		private Reply CreateAchievement(Request r)
		{
			string appId = r.Arg("app_id");
			string code = r.Arg("achievement_code");
			if (appId == null || !state.Apps.ContainsKey(appId))
			{
				return Fail(404, "no application " + appId);
			}
			if (string.IsNullOrEmpty(code))
			{
				return Fail(400, "achievement_code is required");
			}
			if (FindAchievement(appId, code) != null)
			{
				return Fail(409, "the achievement " + code + " exists");
			}
			AchievementItem achievement = new AchievementItem();
			achievement.Id = NewId();
			achievement.AppId = appId;
			SetAchievement(achievement, r);
			state.Achievements.Add(achievement);
			return Ok(new JsonObject { ["achievement_id"] = achievement.Id });
		}

		private Reply UpdateAchievement(Request r)
		{
			AchievementItem achievement = state.Achievements.Find(a => a.Id == r.Arg("achievement_id"));
			if (achievement == null)
			{
				return Fail(404, "no achievement " + r.Arg("achievement_id"));
			}
			SetAchievement(achievement, r);
			return Ok(new JsonObject { ["achievement_id"] = achievement.Id });
		}

		// POST /achievement/unlock|lock?achievement_code=X: for the session's account, in the session's application
		private Reply LockAchievement(Request r, bool unlock)
		{
			AchievementItem achievement = FindAchievement(r.Session.AppId, r.Arg("achievement_code"));
			if (achievement == null)
			{
				return Fail(404, "no achievement " + r.Arg("achievement_code"));
			}
			if (unlock)
			{
				r.Account.UnlockedAchievements.Add(achievement.Id);
			}
			else
			{
				r.Account.UnlockedAchievements.Remove(achievement.Id);
			}
			return Ok(true);
		}

		private Reply DeleteAchievement(Request r)
		{
			AchievementItem achievement = FindAchievement(r.Arg("app_id"), r.Arg("achievement_code"));
			if (achievement == null)
			{
				return Fail(404, "no achievement " + r.Arg("achievement_code"));
			}
			state.Achievements.Remove(achievement);
			foreach (Account account in state.Accounts.Values)
			{
				account.UnlockedAchievements.Remove(achievement.Id);
			}
			return Ok(true);
		}

		// GET /achievement_list?app_id=&account_id=&hidden_included=: {data: [...]}, unlocked for that account
		private Reply GetAchievements(Request r)
		{
			Account account = r.Account;
			string accountId = r.Arg("account_id");
			if (!string.IsNullOrEmpty(accountId) && !state.Accounts.TryGetValue(accountId, out account))
			{
				return Fail(404, "no account " + accountId);
			}
			JsonArray list = new JsonArray();
			foreach (AchievementItem achievement in state.Achievements)
			{
				if (achievement.AppId == r.Arg("app_id") && (r.BoolArg("hidden_included", true) || !achievement.IsHidden))
				{
					list.Add(new JsonObject
					{
						["achievement_code"] = achievement.Code,
						["achievement_id"] = achievement.Id,
						["value"] = achievement.Value,
						["achievement_has_been_unlocked_by_user"] = account.UnlockedAchievements.Contains(achievement.Id),
						["is_hidden"] = achievement.IsHidden,
						["title"] = achievement.Titles.DeepClone(),
						["description_before"] = achievement.DescriptionsBefore.DeepClone(),
						["description_after"] = achievement.DescriptionsAfter.DeepClone()
					});
				}
			}
			return Ok(new JsonObject { ["data"] = list });
		}
	}
}
