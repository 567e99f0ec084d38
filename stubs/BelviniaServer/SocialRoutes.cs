// Stand-in for the game's server (BelviNia): notifications, push registrations, profiles and friends
// (BelviniaNotificationServices, PushNotificationServices, ProfileServices, FriendServices).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace BelviniaServer
{
	public partial class BelviniaServerHost
	{
		private void AddSocialRoutes()
		{
			On("GET", "/notification", true, GetNotifications);
			On("POST", "/push/registration", true, RegisterPush);
			On("GET", "/profile", true, GetProfile);
			On("GET", "/profiles/from/account_ids", true, GetProfiles);
			On("PUT", "/profile", true, UpdateProfile);
			On("GET", "/friend", true, GetFriends);
			On("DELETE", "/friend", true, DeleteFriends);
			On("GET", "/friend/request", true, GetFriendRequests);
			On("POST", "/friend/request", true, CreateFriendRequests);
			On("POST", "/friend/request/acceptance", true, AcceptFriendRequests);
			On("DELETE", "/friend/request", true, CancelFriendRequests);
			On("POST", "/friend/request/declination", true, DeclineFriendRequests);
		}

		private void Notify(string accountId, string type, string senderId, string payload)
		{
			NotificationItem notification = new NotificationItem();
			notification.Id = NewId();
			notification.Type = type;
			notification.SenderId = senderId;
			notification.Payload = payload;
			notification.Created = Now;
			notification.Updated = Now;
			state.Accounts[accountId].Notifications.Insert(0, notification);
		}

		// GET /notification: offset, limit, include_read, mark_read; newest first
		private Reply GetNotifications(Request r)
		{
			bool includeRead = r.BoolArg("include_read", false);
			List<NotificationItem> found = new List<NotificationItem>();
			foreach (NotificationItem notification in r.Account.Notifications)
			{
				if (includeRead || notification.Unread)
				{
					found.Add(notification);
				}
			}
			JsonArray list = new JsonArray();
			foreach (NotificationItem notification in Page(found, r))
			{
				list.Add(new JsonObject
				{
					["notification_id"] = notification.Id,
					["notification_type"] = notification.Type,
					["sender_id"] = notification.SenderId,
					["payload"] = notification.Payload,
					["creation_time"] = Time(notification.Created),
					["update_time"] = Time(notification.Updated),
					["is_unread"] = notification.Unread
				});
				if (r.BoolArg("mark_read", false) && notification.Unread)
				{
					notification.Unread = false;
					notification.Updated = Now;
				}
			}
			return Ok(list);
		}

		// POST /push/registration: platform, locale, channels [{channel}]; one registration per account and platform
		private Reply RegisterPush(Request r)
		{
			string platform = r.Arg("platform");
			if (string.IsNullOrEmpty(platform))
			{
				return Fail(400, "platform is required");
			}
			PushRegistration registration = null;
			foreach (PushRegistration existing in state.PushRegistrations.Values)
			{
				if (existing.AccountId == r.Account.Id && existing.Platform == platform)
				{
					registration = existing;
				}
			}
			if (registration == null)
			{
				registration = new PushRegistration();
				registration.Id = NewId();
				registration.AccountId = r.Account.Id;
				registration.Platform = platform;
				state.PushRegistrations[registration.Id] = registration;
			}
			registration.Locale = r.Arg("locale");
			registration.Channels.Clear();
			foreach (JsonNode channel in r.List("channels"))
			{
				if (Field(channel, "channel") != null)
				{
					registration.Channels.Add(Field(channel, "channel"));
				}
			}
			return Ok(new JsonObject { ["id"] = registration.Id });
		}

		private static JsonArray Sections(Account account, List<string> names)
		{
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<string, Dictionary<string, string>> section in account.Profile)
			{
				if (names.Count == 0 || names.Contains(section.Key))
				{
					JsonArray properties = new JsonArray();
					foreach (KeyValuePair<string, string> property in section.Value)
					{
						properties.Add(new JsonObject { ["name"] = property.Key, ["value"] = property.Value });
					}
					list.Add(new JsonObject { ["name"] = section.Key, ["properties"] = properties });
				}
			}
			return list;
		}

		// GET /profile?section_name=a,b: the sections of the session's account
		private Reply GetProfile(Request r)
		{
			return Ok(Sections(r.Account, Ids(r.Arg("section_name"))));
		}

		// GET /profiles/from/account_ids?section_names=a,b&account_ids=x,y: [{account_id, profiles: [sections]}]
		private Reply GetProfiles(Request r)
		{
			JsonArray list = new JsonArray();
			List<string> names = Ids(r.Arg("section_names"));
			foreach (string id in Ids(r.Arg("account_ids")))
			{
				Account account;
				if (state.Accounts.TryGetValue(id, out account))
				{
					list.Add(new JsonObject { ["account_id"] = id, ["fullname"] = account.FullName, ["profiles"] = Sections(account, names) });
				}
			}
			return Ok(list);
		}

		// PUT /profile: [{name, properties: [{name, value}]}], merged into the sections
		private Reply UpdateProfile(Request r)
		{
			JsonArray sections = r.List(null);
			foreach (JsonNode section in sections)
			{
				if (string.IsNullOrEmpty(Field(section, "name")))
				{
					return Fail(400, "a profile section needs a name");
				}
			}
			foreach (JsonNode section in sections)
			{
				Dictionary<string, string> properties;
				string name = Field(section, "name");
				if (!r.Account.Profile.TryGetValue(name, out properties))
				{
					properties = new Dictionary<string, string>();
					r.Account.Profile[name] = properties;
				}
				foreach (JsonNode property in (section["properties"] as JsonArray) ?? new JsonArray())
				{
					if (Field(property, "name") != null)
					{
						properties[Field(property, "name")] = Field(property, "value");
					}
				}
			}
			r.Account.Updated = Now;
			return Ok(true);
		}

		// GET /friend: [account_id], limit, offset, [start_time]
		private Reply GetFriends(Request r)
		{
			Account account = r.Account;
			string accountId = r.Arg("account_id");
			if (accountId != null && !state.Accounts.TryGetValue(accountId, out account))
			{
				return Fail(404, "no account " + accountId);
			}
			long since = r.IntArg("start_time", 0);
			List<FriendLink> found = new List<FriendLink>();
			foreach (FriendLink link in account.Friends.Values)
			{
				if (new DateTimeOffset(link.Created).ToUnixTimeSeconds() >= since)
				{
					found.Add(link);
				}
			}
			JsonArray list = new JsonArray();
			foreach (FriendLink link in Page(found, r))
			{
				list.Add(new JsonObject
				{
					["account_id"] = link.AccountId,
					["fullname"] = NameOf(link.AccountId),
					["nickname"] = link.Nickname,
					["privacy_level"] = link.PrivacyLevel,
					["list_id"] = link.ListId,
					["creation_time"] = Time(link.Created)
				});
			}
			return Ok(list);
		}

		// DELETE /friend?ids=a,b
		private Reply DeleteFriends(Request r)
		{
			bool removed = false;
			foreach (string id in Ids(r.Arg("ids")))
			{
				if (r.Account.Friends.Remove(id))
				{
					state.Accounts[id].Friends.Remove(r.Account.Id);
					removed = true;
				}
			}
			return removed ? Ok(true) : Fail(404, "no such friend");
		}

		// GET /friend/request: the requests sent to the session's account; account_id: a requester, or "from_everyone"
		private Reply GetFriendRequests(Request r)
		{
			string origin = r.Arg("account_id");
			List<FriendRequest> found = new List<FriendRequest>();
			foreach (FriendRequest request in state.FriendRequests)
			{
				if (request.RecipientId == r.Account.Id && (origin == null || origin == "from_everyone" || origin == request.RequesterId))
				{
					found.Add(request);
				}
			}
			JsonArray list = new JsonArray();
			foreach (FriendRequest request in Page(found, r))
			{
				list.Add(new JsonObject
				{
					["requester_id"] = request.RequesterId,
					["recipient_id"] = request.RecipientId,
					["fullname"] = NameOf(request.RequesterId),
					["nickname"] = request.Nickname,
					["privacy_level"] = request.PrivacyLevel,
					["message"] = request.Message,
					["list_id"] = request.ListId,
					["creation_time"] = Time(request.Created)
				});
			}
			return Ok(list);
		}

		private FriendRequest FindFriendRequest(string requesterId, string recipientId)
		{
			foreach (FriendRequest request in state.FriendRequests)
			{
				if (request.RequesterId == requesterId && request.RecipientId == recipientId)
				{
					return request;
				}
			}
			return null;
		}

		// POST /friend/request: requests [{account_id, nickname, message, privacy_level, list_id}], message, privacyLevel, listId
		private Reply CreateFriendRequests(Request r)
		{
			JsonArray requests = r.List("requests");
			if (requests.Count == 0)
			{
				return Fail(400, "requests are required");
			}
			foreach (JsonNode item in requests)
			{
				string id = Field(item, "account_id");
				if (id == null || !state.Accounts.ContainsKey(id))
				{
					return Fail(404, "no account " + id);
				}
				if (id == r.Account.Id)
				{
					return Fail(400, "a friend request to oneself");
				}
				if (r.Account.Friends.ContainsKey(id))
				{
					return Fail(409, "already friends with " + id);
				}
			}
			foreach (JsonNode item in requests)
			{
				FriendRequest request = FindFriendRequest(r.Account.Id, Field(item, "account_id"));
				if (request == null)
				{
					request = new FriendRequest();
					request.RequesterId = r.Account.Id;
					request.RecipientId = Field(item, "account_id");
					state.FriendRequests.Add(request);
				}
				request.Nickname = Field(item, "nickname");
				request.Message = Field(item, "message") ?? r.Arg("message");
				request.PrivacyLevel = Field(item, "privacy_level") ?? r.Arg("privacyLevel");
				request.ListId = Field(item, "list_id") ?? r.Arg("listId");
				request.Created = Now;
				Notify(request.RecipientId, "friend_request", r.Account.Id, request.Message);
			}
			return Ok(true);
		}

		// POST /friend/request/acceptance: requests [{account_id (the requester), nickname, privacy_level, list_id}]
		private Reply AcceptFriendRequests(Request r)
		{
			JsonArray requests = r.List("requests");
			if (requests.Count == 0)
			{
				return Fail(400, "requests are required");
			}
			foreach (JsonNode item in requests)
			{
				if (FindFriendRequest(Field(item, "account_id"), r.Account.Id) == null)
				{
					return Fail(404, "no friend request from " + Field(item, "account_id"));
				}
			}
			foreach (JsonNode item in requests)
			{
				FriendRequest request = FindFriendRequest(Field(item, "account_id"), r.Account.Id);
				state.FriendRequests.Remove(request);

				FriendLink mine = new FriendLink();
				mine.AccountId = request.RequesterId;
				mine.Nickname = Field(item, "nickname");
				mine.PrivacyLevel = Field(item, "privacy_level") ?? r.Arg("privacyLevel");
				mine.ListId = Field(item, "list_id") ?? r.Arg("listId");
				mine.Created = Now;
				r.Account.Friends[mine.AccountId] = mine;

				FriendLink theirs = new FriendLink();
				theirs.AccountId = r.Account.Id;
				theirs.Nickname = request.Nickname;
				theirs.PrivacyLevel = request.PrivacyLevel;
				theirs.ListId = request.ListId;
				theirs.Created = Now;
				state.Accounts[request.RequesterId].Friends[theirs.AccountId] = theirs;

				Notify(request.RequesterId, "friend_request_accepted", r.Account.Id, null);
			}
			return Ok(true);
		}

		// removes the requests between the session's account and the accounts in requests [{account_id}]
		private Reply RemoveFriendRequests(Request r, bool outgoing)
		{
			bool removed = false;
			foreach (JsonNode item in r.List("requests"))
			{
				string id = Field(item, "account_id");
				FriendRequest request = outgoing ? FindFriendRequest(r.Account.Id, id) : FindFriendRequest(id, r.Account.Id);
				if (request != null)
				{
					state.FriendRequests.Remove(request);
					removed = true;
				}
			}
			return removed ? Ok(true) : Fail(404, "no such friend request");
		}

		private Reply CancelFriendRequests(Request r)
		{
			return RemoveFriendRequests(r, true);
		}

		private Reply DeclineFriendRequests(Request r)
		{
			return RemoveFriendRequests(r, false);
		}
	}
}
