using System;
using System.Collections;
using UnityEngine;
using Assets.Scripts.Tools;

public delegate void GetFriendRequestEventHandler(object sender, GetFriendRequestEventArgs e);
public delegate void GetFriendEventHandler(object sender, GetFriendEventArgs e);

public struct IncomingFriendRequest 
{
	public string Requester_id {get; set;}
	public string Recipient_id { get; set; }
	public string Fullname { get; set; }
	public string Nickname { get; set; }
	public string Privacy_level { get; set; }
	public string Message { get; set; }
	public string List_id { get; set; }
	public string Creation_time { get; set; }

	public override string ToString()
	{
		return string.Format("[IncomingFriendRequest: Requester_id={0}, Recipient_id={1}, Fullname={2}, Nickname={3}, Privacy_level={4}, Message={5}, List_id={6}, Creation_time={7}]", Requester_id, Recipient_id, Fullname, Nickname, Privacy_level, Message, List_id, Creation_time);
	}
}

public struct OutgoingFriendRequest
{
	public string Account_id { get; set; }
	public string Nickname { get; set; }
	public string Message { get; set; }
	public string Privacy_level { get; set; }
	public string List_id { get; set; }

    public override string ToString()
    {
        return string.Format("[OutgoingFriendRequest: Account_id={0}, Nickname={1}, Message={2}, Privacy_level={3}, List_id={4}]", Account_id, Nickname, Message, Privacy_level, List_id);
    }
}

public class FriendServices 
{
	// PRIVATE - convert data response to Friend[]
	private static GetFriendEventArgs ToGetFriendEventArgs(string data)
	{
		try
		{
			Hashtable result = MiniJSON.JsonDecode(data) as Hashtable;
			ArrayList response = result["response"] as ArrayList;

			Friend[] friends = new Friend[response.Count];
			for(int i = 0; i < response.Count; i++)
			{
				Hashtable f = response[i] as Hashtable;

				Friend friend;
				
				friend = new Friend();
				friend.Account_id 	= ServiceManager.Instance.DecodeString(f, "account_id");
				friend.Fullname 	= ServiceManager.Instance.DecodeString(f, "fullname");
				friend.Nickname 	= ServiceManager.Instance.DecodeString(f, "nickname");
				friend.Privacy_level = ServiceManager.Instance.DecodeString(f, "privacy_level");
				friend.List_id = ServiceManager.Instance.DecodeString(f, "list_id");
				friend.Creation_time = ServiceManager.Instance.DecodeString(f, "creation_time");

				friends[i] = friend;
			}

			return new GetFriendEventArgs(friends, true);
		}
		catch (Exception e)
		{
			Utils.Log(e.Message);
			
			return new GetFriendEventArgs(data, false);
		}
	}
	
	// PRIVATE - convert data response to FriendRequest[]
	private static GetFriendRequestEventArgs ToGetFriendRequestsEventArgs(string data)
	{
		try
		{
			Hashtable result = MiniJSON.JsonDecode(data) as Hashtable;
			ArrayList response = result["response"] as ArrayList;

			IncomingFriendRequest[] friendRequests = new IncomingFriendRequest[response.Count];
			for(int i = 0; i < response.Count; i++)
			{
				Hashtable f = response[i] as Hashtable;

				IncomingFriendRequest friendRequest;
				
				friendRequest = new IncomingFriendRequest();
				friendRequest.Requester_id = ServiceManager.Instance.DecodeString(f, "requester_id");
				friendRequest.Recipient_id = ServiceManager.Instance.DecodeString(f, "recipient_id");
				friendRequest.Fullname = ServiceManager.Instance.DecodeString(f, "fullname");
				friendRequest.Nickname = ServiceManager.Instance.DecodeString(f, "nickname");
				friendRequest.Privacy_level = ServiceManager.Instance.DecodeString(f, "privacy_level");
				friendRequest.Message = ServiceManager.Instance.DecodeString(f, "message");
				friendRequest.List_id = ServiceManager.Instance.DecodeString(f, "list_id");
				friendRequest.Creation_time = ServiceManager.Instance.DecodeString(f, "creation_time");

				friendRequests[i] = friendRequest;
			}
			
			return new GetFriendRequestEventArgs(friendRequests, true);
		}
		catch (Exception e)
		{
			Utils.Log(e.Message);
			
			return new GetFriendRequestEventArgs(data, false);
		}
	}

	// Query friend

	public static void GetFriends(GetFriendEventHandler onSuccess, BelviNiaEventHandler onError, string account_id = null, int limit = 100, int offset = 0, string start_time = null)
	{
		string service = "/friend";
		
		Hashtable parameters = new Hashtable();
		
		if (account_id != null) 	 	parameters.Add("account_id", 	account_id);
		if (limit > 0) 					parameters.Add("limit", 		limit.ToString());
		if (offset > 0) 				parameters.Add("offset", 		offset.ToString());
		if (start_time != null) 		parameters.Add("start_time", 	start_time);
		
		ServiceManager.Instance.ProcessRequest(
			(s, e) =>
			{
				if (onSuccess != null)
					onSuccess(s, ToGetFriendEventArgs(e.ToString()));
			},
			onError,
			service,
			parameters,
			true, 
			"GET");	
	}

	// Remove friend

	public static void DeleteFriend(BooleanEventHandler onSuccess, BelviNiaEventHandler onError, string ids)
	{
		string service = "/friend?ids=" + ids;
		
		ServiceManager.Instance.ProcessRequest(
			(s, e) =>
		{
			if (onSuccess != null)
				onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
		},
			onError,
			service,
			null,
			true, 
			"DELETE");	
	}


	// Request friend request(outgoing or incoming)

	public static void GetFriendRequests(GetFriendRequestEventHandler onSuccess, BelviNiaEventHandler onError, string requestOrigin, int limit = 100, int offset = 0)
	{
		string service = "/friend/request";
		
		Hashtable parameters = new Hashtable();
		
		if (requestOrigin != null) parameters.Add("account_id", requestOrigin);
		if (limit > 0) parameters.Add("limit", limit.ToString());
		if (offset > 0) parameters.Add("offset", offset.ToString());
		
		ServiceManager.Instance.ProcessRequest(
			(s, e) =>
		    {
				if (onSuccess != null)
					onSuccess(s, ToGetFriendRequestsEventArgs(e.ToString()));
			},
			onError,
			service,
			parameters,
			true, 
			"GET");	
	}

	// Create friend request

	public static void CreateFriendRequest(BooleanEventHandler onSuccess, BelviNiaEventHandler onError, OutgoingFriendRequest[] requests, string message = null, string privacyLevel = null, string listId = null)
	{
		string service = "/friend/request";
		
		ArrayList _requests = new ArrayList();
		for(int i = 0; i < requests.Length; i++)
		{
			Hashtable r = new Hashtable();
			
			if (requests[i].Account_id != null) 		r.Add("account_id", requests[i].Account_id);
			if (requests[i].Nickname != null) 			r.Add("nickname", requests[i].Nickname);
			if (requests[i].Message != null) 			r.Add("message", requests[i].Message);
			if (requests[i].Privacy_level != null) 		r.Add("privacy_level", requests[i].Privacy_level);
			if (requests[i].List_id != null) 			r.Add("list_id", requests[i].List_id);
			
			_requests.Add(r);
		}
		
		
		// finish data	
		Hashtable parameters = new Hashtable();
		
		if (message != null) 		parameters.Add("message", message);
		if (privacyLevel != null) 	parameters.Add("privacyLevel", privacyLevel);
		if (listId != null) 		parameters.Add("listId", listId);
		
		parameters.Add("requests", _requests);
		
		ServiceManager.Instance.ProcessRequest(
			(s, e) =>
		    {
				if (onSuccess != null)
					onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
			},
			onError,
			service,
			parameters,
			true, 
			"POST");	
	}

	// Friend request Acceptance

	public static void AcceptFriendRequest(BooleanEventHandler onSuccess, BelviNiaEventHandler onError, AcceptedFriendRequest[] requests, string privacyLevel = null, string listId = null)
	{
		string service = "/friend/request/acceptance";
		
		ArrayList _requests = new ArrayList();
		for(int i = 0; i < requests.Length; i++)
		{
			Hashtable r = new Hashtable();
			
			if (requests[i].Account_id != null) 		r.Add("account_id", requests[i].Account_id);
			if (requests[i].Nickname != null) 			r.Add("nickname", requests[i].Nickname);
			if (requests[i].Privacy_level != null) 		r.Add("privacy_level", requests[i].Privacy_level);
			if (requests[i].List_id != null) 			r.Add("list_id", requests[i].List_id);
			
			_requests.Add(r);
		}
		
		
		// finish data	
		Hashtable parameters = new Hashtable();
		
		if (privacyLevel != null) 		parameters.Add("privacyLevel", privacyLevel);
		if (listId != null)				parameters.Add("listId", listId);
		
		parameters.Add("requests", _requests);
		
		ServiceManager.Instance.ProcessRequest(
			(s, e) =>
		{
			if (onSuccess != null)
				onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
		},
			onError,
			service,
			parameters,
			true,
			"POST");	
	}

	// Revoke friend request

	public static void CancelFriendRequest(BooleanEventHandler onSuccess, BelviNiaEventHandler onError, string[] accountIds)
	{
		string service = "/friend/request?requests=[9ee5edcc0df211e2b1fb12313b0048b2]";
		
		ArrayList _requests = new ArrayList();
		for(int i = 0; i < accountIds.Length; i++)
		{
			Hashtable r = new Hashtable();
			
			if (accountIds[i] != null) 		r.Add("account_id", accountIds[i]);
			
			_requests.Add(r);
		}
		
		
		// finish data	
		Hashtable parameters = new Hashtable();
		
		parameters.Add("requests", _requests);
		
		ServiceManager.Instance.ProcessRequest(
			(s, e) =>
		    {
				if (onSuccess != null)
					onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
			},
			onError,
			service,
			parameters,
			true, 
			"DELETE");	
	}

	// Decline friend request

	public static void DeclineFriendRequest(BooleanEventHandler onSuccess, BelviNiaEventHandler onError, string[] accountIds)
	{
		string service = "/friend/request/declination?requests=[9ee5edcc0df211e2b1fb12313b0048b2]";

		ArrayList _requests = new ArrayList();
		for(int i = 0; i < accountIds.Length; i++)
		{
			Hashtable r = new Hashtable();
			
			if (accountIds[i] != null)
			{
				r.Add("account_id", accountIds[i]);
				_requests.Add(r);
			}
		}

		// finish data	
		Hashtable parameters = new Hashtable();
		
		parameters.Add("requests", _requests);
		
		ServiceManager.Instance.ProcessRequest(
			(s, e) =>
		{
			if (onSuccess != null)
				onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
		},
			onError,
			service,
			parameters,
			true,
			"POST");	
	}
}
