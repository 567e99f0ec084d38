// Stand-in for the game's server (BelviNia): the state it keeps in memory while it runs.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace BelviniaServer
{
	internal class BelviniaState
	{
		public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
		public readonly Dictionary<string, SessionItem> Sessions = new Dictionary<string, SessionItem>();
		public readonly Dictionary<string, string> PasswordResets = new Dictionary<string, string>();
		public readonly List<FriendRequest> FriendRequests = new List<FriendRequest>();
		public readonly Dictionary<string, PushRegistration> PushRegistrations = new Dictionary<string, PushRegistration>();
		public readonly Dictionary<string, App> Apps = new Dictionary<string, App>();
		public readonly List<AchievementItem> Achievements = new List<AchievementItem>();
		public readonly List<Board> Boards = new List<Board>();
		public readonly List<MatchItem> Matches = new List<MatchItem>();
		public string GameAppId;
	}

	internal class Account
	{
		public string Id;
		public string FullName;
		public string Email;
		public string Password;
		public string Provider;
		public string ProviderUserId;
		public string Locale = "en";
		public DateTime Created;
		public DateTime Updated;
		// profile: section name -> properties (name -> value)
		public readonly Dictionary<string, Dictionary<string, string>> Profile = new Dictionary<string, Dictionary<string, string>>();
		public readonly Dictionary<string, FriendLink> Friends = new Dictionary<string, FriendLink>();
		public readonly List<NotificationItem> Notifications = new List<NotificationItem>();
		public readonly HashSet<string> UnlockedAchievements = new HashSet<string>();
		public int Xp;
		public readonly Dictionary<string, int> Money = new Dictionary<string, int>();
	}

	internal class SessionItem
	{
		public string Id;
		public string AccountId;
		public string AppId;
		public DateTime Expires;
	}

	internal class FriendLink
	{
		public string AccountId;
		public string Nickname;
		public string PrivacyLevel;
		public string ListId;
		public DateTime Created;
	}

	internal class FriendRequest
	{
		public string RequesterId;
		public string RecipientId;
		public string Nickname;
		public string Message;
		public string PrivacyLevel;
		public string ListId;
		public DateTime Created;
	}

	internal class NotificationItem
	{
		public string Id;
		public string Type;
		public string SenderId;
		public string Payload;
		public bool Unread = true;
		public DateTime Created;
		public DateTime Updated;
	}

	internal class PushRegistration
	{
		public string Id;
		public string AccountId;
		public string Platform;
		public string Locale;
		public List<string> Channels = new List<string>();
	}

	internal class App
	{
		public string Id;
		public string Name;
		public string Description;
		public string Platform;
		public string Stage;
		public string ApiKey;
		public string SecretKey;
		public string OwnerId;
		public DateTime Created;
		public DateTime Updated;
		public readonly List<AppMember> Members = new List<AppMember>();
	}

	internal class AppMember
	{
		public string AccountId;
		public string Role;
		public DateTime Created;
		public DateTime Updated;
	}

	internal class AchievementItem
	{
		public string Id;
		public string AppId;
		public string Code;
		public JsonArray Titles;
		public JsonArray DescriptionsBefore;
		public JsonArray DescriptionsAfter;
		public int Value;
		public bool IsHidden;
	}

	internal class Board
	{
		public string Id;
		public string AppId;
		public string Name;
		public string SortOrder;
		public bool WorseScoresAllowed;
		public bool IsVisible;
		public JsonArray Names;
		public DateTime Created;
		public DateTime Updated;
		public readonly List<ScoreEntry> Scores = new List<ScoreEntry>();
	}

	internal class ScoreEntry
	{
		public string AccountId;
		public long Value;
		public DateTime Posted;
	}

	internal class MatchItem
	{
		public int Id;
		public int Tournament;
		public string HostId;
		public int MinPlayers;
		public int MaxPlayers;
		public string HostPreferredTeam;
		public bool IsOpen;
		public string State = "open";
		public string TurnPlayerId;
		public JsonObject AppSpecificData;
		public DateTime Created;
		public readonly List<MatchTurn> Turns = new List<MatchTurn>();
	}

	internal class MatchTurn
	{
		public string PlayerId;
		public DateTime Started;
		public DateTime Ended;
		public JsonObject AppSpecificData;
	}
}
