using UnityEngine;

public delegate void GetApplicationsEventHandler(object sender, GetApplicationsEventArgs e);
public delegate void GetFriendRequestEventHandler(object sender, GetFriendRequestEventArgs e);
