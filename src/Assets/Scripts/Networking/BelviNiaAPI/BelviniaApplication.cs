using UnityEngine;

/// <summary>
/// One member of an application; DecodeMembersArray yields arrays of these for
/// BelviNiaApplication.Members. Times are held as strings, and nothing here parses them.
/// </summary>
public class Member
{
	public Member()
	{
	}
	
	/// <summary>
	/// The parameter names match the properties, so "this." is needed to reach the properties.
	/// </summary>
	public Member(string UpdateTime, string CreationTime, string AccountID, string MemberRole)
	{
		this.UpdateTime = UpdateTime;
		this.CreationTime = CreationTime;
		this.AccountID = AccountID;
		this.MemberRole = MemberRole;
	}
	
	public string UpdateTime {
		get;
		set;
	}
	
	public string CreationTime {
		get;
		set;
	}
	
	public string AccountID {
		get;
		set;
	}
	
	public string MemberRole {
		get;
		set;
	}
	
	public override string ToString ()
	{
		return string.Format ("[Member: UpdateTime={0}, CreationTime={1}, AccountID={2}, MemberRole={3}]", UpdateTime,CreationTime, AccountID, MemberRole);
	}
}

/// <summary>
/// Belvinia application.
/// </summary>
public class BelviNiaApplication
{
	
	
	/// <summary>
	/// Parameterless form used by ToGetApplicationsEventArgs, which then sets the properties one by
	/// one.
	/// </summary>
	public BelviNiaApplication()
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the BelviNiaApplication class.
	/// </summary>
	/// <param name="UpdateTime">
	/// Last Appliction update time
	/// </param>
	/// <param name="Description">
	/// Description of the Application
	/// </param>
	/// <param name="CreationTime">
	/// Creation time of the Application
	/// </param>
	/// <param name="AppicationID">
	/// Appication identifier.
	/// </param>
	/// <param name="AccountID">
	/// Account identifier.
	/// </param>
	/// <param name="LogoUrl">
	/// Logo URL.
	/// </param>
	/// <param name="Platform">
	/// Platform of the Application
	/// </param>
	/// <param name="ObjectStatus">
	/// Object status.
	/// </param>
	/// <param name="SecretKey">
	/// Secret key of the Application.
	/// </param>
	/// <param name="ApiKey">
	/// Api key of the Application.
	/// </param>
	/// <param name="Name">
	/// Name of the Application.
	/// </param>
	/// <param name="Members">
	/// Array of <see cref="Member"/>.
	/// </param>
	public BelviNiaApplication(string UpdateTime, string Description, string CreationTime, string AppicationID, string AccountID, string LogoUrl, string Platform, int ObjectStatus, string SecretKey, string ApiKey, string Name, Member[] Members)
	{
		this.UpdateTime = UpdateTime;
		this.Description = Description;
		this.CreationTime = CreationTime;
		this.AppicationID = AppicationID;
		this.AccountID = AccountID;
		this.LogoUrl = LogoUrl;
		this.Platform = Platform;
		this.ObjectStatus = ObjectStatus;
		this.SecretKey = SecretKey;
		this.ApiKey = ApiKey;
		this.Name = Name;
		this.Members = Members;
	}
	
	/// <summary>
	/// Last Appliction update time
	/// </summary>
	public string UpdateTime {
		get;
		set;
	}
	
	/// <summary>
	/// Description of the Application
	/// </summary>
	public string Description {
		get;
		set;
	}
	
	/// <summary>
	/// Creation time  of the Application
	/// </summary>
	public string CreationTime {
		get;
		set;
	}
	
	/// <summary>
	/// Appication identifier.
	/// </summary>
	public string AppicationID {
		get;
		set;
	}
	
	/// <summary>
	/// Account identifier.
	/// </summary>
	public string AccountID {
		get;
		set;
	}
	
	/// <summary>
	/// Logo URL.
	/// </summary>
	public string LogoUrl {
		get;
		set;
	}
	
	/// <summary>
	/// Platform of the Application
	/// </summary>
	public string Platform {
		get;
		set;
	}
	
	/// <summary>
	/// Secret key of the Application.
	/// </summary>
	public string SecretKey {
		get;
		set;
	}
	
	/// <summary>
	/// Api key of the Application.
	/// </summary>
	public string ApiKey {
		get;
		set;
	}
	
	/// <summary>
	/// Name of the Application.
	/// </summary>
	public string Name {
		get;
		set;
	}
	
	/// <summary>
	/// Read with DecodeInteger from "object_status".
	/// </summary>
	public int ObjectStatus {
		get;
		set;
	}
	
	/// <summary>
	/// Array of <see cref="Member"/>.
	/// </summary>
	public Member[] Members {
		get;
		set;
	}
	
	
	/// <summary>
	/// Members are joined with no separator, so two members give "[Member: ...][Member: ...]". When
	/// Members is null, the field prints empty, because string.Format writes null as an empty
	/// string.
	/// </summary>
	public override string ToString ()
	{
		if(Members   != null)
		{
			var bldr = new System.Text.StringBuilder();

			for (int i = 0; i < Members.Length; i++) {
				bldr.Append(Members[i]);
			}

			return string.Format ("[BelviNiaApplication: UpdateTime={0}, Description={1}, CreationTime={2}, AppicationID={3}, AccountID={4}, LogoUrl={5}, Platform={6}, ObjectStatus={7}, SecretKey={8}, ApiKey={9}, Name={10}, Members={11}]", UpdateTime, Description, CreationTime, AppicationID, AccountID, LogoUrl, Platform, ObjectStatus, SecretKey, ApiKey, Name, bldr.ToString());
		}
		else
			return string.Format ("[BelviNiaApplication: UpdateTime={0}, Description={1}, CreationTime={2}, AppicationID={3}, AccountID={4}, LogoUrl={5}, Platform={6}, ObjectStatus={7}, SecretKey={8}, ApiKey={9}, Name={10}, Members={11}]", UpdateTime, Description, CreationTime, AppicationID, AccountID, LogoUrl, Platform, ObjectStatus, SecretKey, ApiKey, Name, Members);
		
	}
}
