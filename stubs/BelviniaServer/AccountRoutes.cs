// Stand-in for the game's server (BelviNia): accounts and sessions (AccountServices).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace BelviniaServer
{
	public partial class BelviniaServerHost
	{
		private readonly BelviniaState state = new BelviniaState();

		private void AddRoutes()
		{
			// the game's own application: sessions belong to it
			App game = new App();
			game.Id = NewId();
			game.Name = "Belvinia game";
			game.Description = "The game";
			game.Platform = "android";
			game.ApiKey = NewId();
			game.SecretKey = NewId();
			game.Created = Now;
			game.Updated = Now;
			state.Apps[game.Id] = game;
			state.GameAppId = game.Id;

			On("GET", "/version", false, r => Ok(new JsonObject { ["version"] = "BelviniaServer stand-in 1", ["time"] = Time(Now) }));
			On("POST", "/session", false, Login);
			On("DELETE", "/session", true, Logout);
			On("POST", "/account", false, Register);
			On("PUT", "/account/password", true, ChangePassword);
			On("POST", "/account/password/reset/request", true, ResetPasswordRequest);
			On("POST", "/account/password/reset", true, ResetPassword);
			On("GET", "/account", true, AccountInfo);
			AddSocialRoutes();
			AddLeaderboardRoutes();
			AddApplicationRoutes();
			AddGameRoutes();
		}

		private Account FindByEmail(string email)
		{
			foreach (Account account in state.Accounts.Values)
			{
				if (account.Email != null && account.Email.Equals(email, StringComparison.OrdinalIgnoreCase))
				{
					return account;
				}
			}
			return null;
		}

		private Account FindByProvider(string provider, string userId)
		{
			foreach (Account account in state.Accounts.Values)
			{
				if (account.Provider == provider && account.ProviderUserId == userId)
				{
					return account;
				}
			}
			return null;
		}

		private bool IsConnected(Account account)
		{
			foreach (SessionItem session in state.Sessions.Values)
			{
				if (session.AccountId == account.Id && session.Expires > Now)
				{
					return true;
				}
			}
			return false;
		}

		// POST /session: email and password, or a provider's user (facebook, franceTV, OAuth)
		private Reply Login(Request r)
		{
			Account account;
			string provider = r.Arg("provider_name");
			if (provider == null)
			{
				string email = r.Arg("email_address");
				string password = r.Arg("password");
				if (string.IsNullOrEmpty(email) || password == null)
				{
					return Fail(400, "email_address and password are required");
				}
				account = FindByEmail(email);
				if (account == null || account.Password != password)
				{
					return Fail(401, "wrong email address or password");
				}
			}
			else
			{
				string token = r.Arg("access_token");
				string userId = r.Arg("user_id") ?? token;
				if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(userId))
				{
					return Fail(400, "access_token and user_id are required");
				}
				account = FindByProvider(provider, userId);
				if (account == null)
				{
					return Fail(404, "no account for this " + provider + " user, register first");
				}
			}

			SessionItem session = new SessionItem();
			session.Id = NewId();
			session.AccountId = account.Id;
			session.AppId = state.GameAppId;
			int seconds;
			session.Expires = Now.AddSeconds(int.TryParse(r.Arg("expiration_time"), out seconds) && seconds > 0 ? seconds : 24 * 3600);
			state.Sessions[session.Id] = session;

			return Ok(new JsonObject
			{
				["account_id"] = account.Id,
				["app_id"] = session.AppId,
				["session_id"] = session.Id,
				["expiration_time"] = new DateTimeOffset(session.Expires).ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture)
			});
		}

		private Reply Logout(Request r)
		{
			state.Sessions.Remove(r.Session.Id);
			return Ok(true);
		}

		// POST /account: email registration, or a provider's user
		private Reply Register(Request r)
		{
			Account account = new Account();
			string provider = r.Arg("provider_name");
			if (provider == null)
			{
				account.FullName = r.Arg("fullname");
				account.Email = r.Arg("email_address");
				account.Password = r.Arg("password");
				if (string.IsNullOrEmpty(account.Email) || string.IsNullOrEmpty(account.Password))
				{
					return Fail(400, "email_address and password are required");
				}
				if (FindByEmail(account.Email) != null)
				{
					return Fail(409, "an account with this email address exists");
				}
			}
			else
			{
				account.Provider = provider;
				account.ProviderUserId = r.Arg("user_id");
				account.FullName = r.Arg("fullname") ?? string.Empty;
				if (string.IsNullOrEmpty(r.Arg("access_token")) || string.IsNullOrEmpty(account.ProviderUserId))
				{
					return Fail(400, "access_token and user_id are required");
				}
				if (FindByProvider(provider, account.ProviderUserId) != null)
				{
					return Fail(409, "this " + provider + " user has an account");
				}
			}
			account.Id = NewId();
			account.Created = Now;
			account.Updated = Now;
			state.Accounts[account.Id] = account;
			return Ok(true);
		}

		private Reply ChangePassword(Request r)
		{
			string newPassword = r.Arg("new_password");
			if (r.Account.Password != r.Arg("old_password"))
			{
				return Fail(403, "wrong password");
			}
			if (string.IsNullOrEmpty(newPassword))
			{
				return Fail(400, "new_password is required");
			}
			r.Account.Password = newPassword;
			r.Account.Updated = Now;
			return Ok(true);
		}

		private Reply ResetPasswordRequest(Request r)
		{
			Account account = FindByEmail(r.Arg("email_address") ?? string.Empty);
			if (account == null)
			{
				return Fail(404, "no account with this email address");
			}
			string requestId = NewId();
			state.PasswordResets[requestId] = account.Id;
			return Ok(new JsonObject { ["request_id"] = requestId });
		}

		private Reply ResetPassword(Request r)
		{
			string accountId;
			string requestId = r.Arg("request_id");
			string newPassword = r.Arg("new_password");
			if (requestId == null || !state.PasswordResets.TryGetValue(requestId, out accountId))
			{
				return Fail(404, "unknown password reset request");
			}
			if (string.IsNullOrEmpty(newPassword))
			{
				return Fail(400, "new_password is required");
			}
			state.PasswordResets.Remove(requestId);
			state.Accounts[accountId].Password = newPassword;
			state.Accounts[accountId].Updated = Now;
			return Ok(true);
		}

		// GET /account?ids=a,b[&start_time=unix seconds]
		private Reply AccountInfo(Request r)
		{
			long since = r.IntArg("start_time", 0);
			JsonArray list = new JsonArray();
			foreach (string id in Ids(r.Arg("ids")))
			{
				Account account;
				if (state.Accounts.TryGetValue(id, out account) && new DateTimeOffset(account.Updated).ToUnixTimeSeconds() >= since)
				{
					list.Add(new JsonObject
					{
						["account_id"] = account.Id,
						["phone_number"] = null,
						["update_time"] = Time(account.Updated),
						["picture_id"] = null,
						["locale"] = account.Locale,
						["picture_url"] = null,
						["creation_time"] = Time(account.Created),
						["fullname"] = account.FullName,
						["email_address"] = account.Email,
						["is_connected"] = IsConnected(account)
					});
				}
			}
			if (list.Count == 0)
			{
				return Fail(404, "no account " + r.Arg("ids"));
			}
			return Ok(list);
		}

		private string NameOf(string accountId)
		{
			Account account;
			return state.Accounts.TryGetValue(accountId, out account) ? account.FullName : null;
		}
	}
}
