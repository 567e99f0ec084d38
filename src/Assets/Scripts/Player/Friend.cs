/// <summary>
/// Represents an accepted friend request in the network.
/// </summary>
public struct AcceptedFriendRequest
{
	/// <summary>
	/// Account ID of the friend.
	/// </summary>
	public string Account_id {
		// As a struct, default(AcceptedFriendRequest) has every property null, and assignment
		// copies the whole value.
		get;
		set;
	}
	
	/// <summary>
	/// Friend username.
	/// </summary>
	public string Nickname {
		get;
		set;
	}
	
	/// <summary>
	/// Privacy level of the friend.
	/// </summary>
	public string Privacy_level {
		get;
		set;
	}
	
	/// <summary>
	/// Id of the List where the friend is stored.
	/// </summary>
	public string List_id {
		get;
		set;
	}
	
	
	public override string ToString ()
	{
		return string.Format ("[AcceptedFriendRequest: Account_id={0}, Nickname={1}, Privacy_level={2}, List_id={3}]", Account_id, Nickname, Privacy_level, List_id);
	}
}

/// <summary>
/// Represents a friend in the network.
/// </summary>
public struct Friend
{
	/// <summary>
	/// Account ID of the friend.
	/// </summary>
	public string Account_id {
		// A struct like AcceptedFriendRequest, adding Fullname and Creation_time. Setting a
		// property on a copy leaves the original unchanged.
		get;
		set;
	}

	/// <summary>
	/// Full name of the friend.
	/// </summary>
	public string Fullname {
		get;
		set;
	}
	
	/// <summary>
	/// Friend username.
	/// </summary>
	public string Nickname {
		get;
		set;
	}
	
	/// <summary>
	/// Privacy level of the friend.
	/// </summary>
	public string Privacy_level {
		get;
		set;
	}
	
	/// <summary>
	/// Id of the List where the friend is stored.
	/// </summary>
	public string List_id {
		get;
		set;
	}
	
	/// <summary>
	/// Held as a string; no date parsing happens here.
	/// </summary>
	public string Creation_time {
		get;
		set;
	}
	
	
	public override string ToString ()
	{
		return string.Format ("[Friend: Account_id={0}, Fullname={1}, Nickname={2}, Privacy_level={3}, List_id={4}, Creation_time={5}]", Account_id, Fullname, Nickname, Privacy_level, List_id, Creation_time);
	}
	
}
