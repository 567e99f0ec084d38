

//
//	RESTAPI Events and their event handlers
//

// Query notifications event
public delegate void GetNotificationEventHandler(object sender, GetNotificationEventArgs e);

// Delete notifications event
public delegate void DeleteNotificationEventHandler(object sender, DeleteNotificationEventArgs e);

//
//	Data definitions
//

public class Notification
{
    /// <summary>
    /// Lets a parser create an empty instance and assign each property one at a time.
    /// </summary>
    public Notification() { }

    /// <summary>
    /// Each argument is copied to the property of the same name, with no checks, so null strings
    /// are kept as null.
    /// </summary>
    public Notification(string NotificationID, string NotificationType, string SenderID, string Payload, bool IsUnread, string CreationTime, string UpdateTime)
    {
        this.NotificationID = NotificationID;
        this.NotificationType = NotificationType;
        this.SenderID = SenderID;
        this.Payload = Payload;
        this.IsUnread = IsUnread;
        this.CreationTime = CreationTime;
        this.UpdateTime = UpdateTime;
    }

    public string NotificationID { get; set; }
    public string NotificationType { get; set; }
    public string SenderID { get; set; }
    public string Payload { get; set; }
    public bool IsUnread { get; set; }
    /// <summary>
    /// Times stay as unparsed strings, the same as in Leaderboard.
    /// </summary>
    public string CreationTime { get; set; }
    public string UpdateTime { get; set; }
}
