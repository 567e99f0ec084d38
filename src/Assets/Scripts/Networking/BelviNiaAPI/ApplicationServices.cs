using System;
using System.Collections;


/// <summary>
/// Application services.
/// this class is a mediator between the application requests
/// and the <see cref="ServiceManager"/>
/// </summary>
public class ApplicationServices
{
	#region Conversion methods of Application Services
	

	
	/// <summary>
	/// Register reply converter. IsSucceed is set only when api_key, secret_key and app_id are all
	/// present. Otherwise the args come back with IsSucceed as the constructor left it.
	/// </summary>
	private static RegisterApplicationEventArgs ToRegisterApplicationEventArgs(string data)
	{
		try
		{
			
			// obtain response
			var deserealized = MiniJSON.JsonDecode(data) as Hashtable;
			var response = deserealized["response"] as Hashtable;

			var e = new RegisterApplicationEventArgs();
				e.ApiKey = ServiceManager.Instance.DecodeString(response, "api_key");
				e.SecretKey = ServiceManager.Instance.DecodeString(response, "secret_key");
				e.ApplicationID = ServiceManager.Instance.DecodeString(response, "app_id");
			if(e.ApiKey != null && e.ApplicationID != null && e.SecretKey != null)
				e.IsSucceed = true;
			return e;			

			
		}
		catch(Exception err)
		{	
			Assets.Scripts.Tools.Utils.Log(err.ToString());
			// A failed result carrying the raw text, as in the other converters.
			return new RegisterApplicationEventArgs(data, false);
		}
	}


	/// <summary>
	/// Here "response" is itself the array of applications, not an object holding "data" as in the
	/// achievement list.
	/// </summary>
	private static GetApplicationsEventArgs ToGetApplicationsEventArgs(string data)
	{
		try
		{

			// obtain response
			var deserealized = MiniJSON.JsonDecode(data) as Hashtable;
			// If the reply is not an array, the cast gives null and Count throws. The catch then
			// reports a failed result.
			var response = deserealized["response"] as ArrayList;
			
			var applications = new BelviNiaApplication[response.Count];
			
			// application
			for (int i = 0; i < response.Count; i++)
			{
				
				var application = response[i] as Hashtable;
				var belviniaApplication = new BelviNiaApplication();
					belviniaApplication.UpdateTime = ServiceManager.Instance.DecodeString(application, "update_time");
					belviniaApplication.Description = ServiceManager.Instance.DecodeString(application, "description");
					belviniaApplication.CreationTime = ServiceManager.Instance.DecodeString(application, "creation_time");
					belviniaApplication.AppicationID = ServiceManager.Instance.DecodeString(application, "app_id");
					belviniaApplication.AccountID = ServiceManager.Instance.DecodeString(application, "account_id");
					// Filled from the "logo_id" key.
					belviniaApplication.LogoUrl = ServiceManager.Instance.DecodeString(application, "logo_id");
					belviniaApplication.Platform = ServiceManager.Instance.DecodeString(application, "platform");
					belviniaApplication.SecretKey = ServiceManager.Instance.DecodeString(application, "secret_key");
					belviniaApplication.ApiKey = ServiceManager.Instance.DecodeString(application, "api_key");
					belviniaApplication.Name = ServiceManager.Instance.DecodeString(application, "name");
					belviniaApplication.ObjectStatus = ServiceManager.Instance.DecodeInteger(application, "object_status");
					belviniaApplication.Members = ServiceManager.Instance.DecodeMembersArray(application, "members");

				applications[i] = belviniaApplication;
			}
			
			
			return new GetApplicationsEventArgs(applications, true);
			
		}
		catch(Exception err)
		{	
			Assets.Scripts.Tools.Utils.Log(err.ToString());
			return new GetApplicationsEventArgs(data, false);
		}
	}


	#endregion
	
	#region Methods of Application services
	
	/// <summary>
	/// Register the specified Application.
	/// </summary>
	/// <param name="onSuccess">
	/// Event Success
	/// </param>
	/// <param name="onError">
	/// Event Error
	/// </param>
	/// <param name="name">
	/// Name of the Application
	/// </param>
	/// <param name="description">
	/// Description of the Application
	/// </param>
	/// <param name="platform">
	/// Platform of the Application
	/// </param>
	/// <param name="stage">
	/// Stage of the Application
	/// </param>
	public static void Register(RegisterApplicationEventHandler onSuccess, BelviNiaEventHandler onError, string name, string description, string platform, string stage = "none")
	{
		// Concat of a single string just returns that string.
		var path = string.Concat("/application");
		var parameters = new Hashtable();
		parameters.Add("name", name);
		parameters.Add("description", description);
		parameters.Add("platform", platform);
		// "none" marks "no stage"; only other values are sent.
		if(stage != "none")
			parameters.Add("stage", stage.ToString());
		
		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e) 
		{
			if(onSuccess != null)
				onSuccess(s, ToRegisterApplicationEventArgs(e.ToString()));
		}, onError, path, parameters, true, "POST");
	}

	/// <summary>
	/// Updates the specified application.
	/// </summary>
	/// <param name="onSuccess">
	/// Event Success
	/// </param>
	/// <param name="onError">
	/// Event Error
	/// </param>
	/// <param name="appId">
	/// Application Identifier
	/// </param>
	/// <param name="name">
	/// Name of the Application
	/// </param>
	/// <param name="description">
	/// Description of the Application
	/// </param>
	/// <param name="platform">
	/// Platform of the Application
	/// </param>
	public static void Update(BooleanEventHandler onSuccess, BelviNiaEventHandler onError, string appId, string name, string description, string platform)
	{
		// The id goes only in the path. The body carries name, description and platform.
		var path = string.Concat("/application/", appId);
		
		var parameters = new Hashtable();
		parameters.Add("name", name);
		parameters.Add("description", description);
		parameters.Add("platform", platform);
		
		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e) 
		{
			if(onSuccess != null)
				onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
		}, onError, path, parameters, true, "PUT");

	}

	/// <summary>
	/// Adds a user in the specified Application.
	/// </summary>
	/// <param name="onSuccess">
	/// Event Success
	/// </param>
	/// <param name="onError">
	/// Event Error
	/// </param>
	/// <param name="appId">
	/// The request appId.
	/// </param>
	/// <param name="accountId">
	/// The account id.
	/// </param>
	/// <param name="email">
	/// Email of the account.
	/// </param>
	/// <param name="role">
	/// Role of the user.
	/// </param>
	public static void AddUser(BooleanEventHandler onSuccess, BelviNiaEventHandler onError, string appId, string role, string accountId = null,  string email = null)
	{
		// appId appears twice in the path and again in the body.
		var path = string.Concat("/application/",appId,"/member?app_id=", appId);
		
		var parameters = new Hashtable();
		parameters.Add("app_id", appId);
		parameters.Add("role", role);
		
		// Each identifier is sent only when given. Passing neither sends just app_id and role.
		if(accountId != null)
			parameters.Add("account_id", accountId);
		if(email != null)
			parameters.Add("email_address", email);
		
		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e) 
		{
			if(onSuccess != null)
				onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
		}, onError, path, parameters, true, "POST");
	}

	/// <summary>
	/// Update an user role.
	/// </summary>
	/// <param name="onSuccess">
	/// Event Success
	/// </param>
	/// <param name="onError">
	/// Event Error
	/// </param>
	/// <param name="appId">
	/// The request appId.
	/// </param>
	/// <param name="accountId">
	/// The account id.
	/// </param>
	/// <param name="role">
	/// Role of the user.
	/// </param>
	public static void UpdateUserRole (BooleanEventHandler onSuccess, BelviNiaEventHandler onError, string appId, string accountId, string role)
	{
		var path = string.Concat("/application/",appId,"/member/",accountId);
		var parameters = new Hashtable();
		parameters.Add("account_id", accountId);
		// The role goes under "member_role" here, but under "role" in AddUser.
		parameters.Add("member_role", role);
		
		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e) 
		{
			if(onSuccess != null)
				onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
		}, onError, path, parameters, true, "PUT");

	}

	/// <summary>
	/// Deletes an user in the specified Application.
	/// </summary>
	/// <param name="onSuccess">
	/// Event Success
	/// </param>
	/// <param name="onError">
	/// Event Error
	/// </param>
	/// <param name="appId">
	/// The request appId.
	/// </param>
	/// <param name="accountId">
	/// The account id.
	/// </param>
	public static void DeleteUser(BooleanEventHandler onSuccess, BelviNiaEventHandler onError, string appId, string accountId)
	{
		// No body is sent; the path alone names the member.
		var path = string.Concat("/application/",appId,"/member/",accountId);

		
		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e) 
		{
			if(onSuccess != null)
				onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
		}, onError, path, null, true, "DELETE");
	}
	
	/// <summary>
	/// Uses the "/master/" path with PUT, and both ids go in the path and again in the body. The
	/// reply is read as a boolean result, like the other member calls.
	/// </summary>
	public static void PromoteUser(BooleanEventHandler onSuccess, BelviNiaEventHandler onError, string appId, string accountId)
	{
		var path = string.Concat("/application/",appId,"/master/",accountId);
		var parameters = new Hashtable();
		parameters.Add("app_id", appId);
		parameters.Add("account_id", accountId);
		
		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e) 
		{
			if(onSuccess != null)
				onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
		}, onError, path, parameters, true, "PUT");
	}


	/// <summary>
	/// Gets application informatios.
	/// </summary>
	/// <param name="onSuccess">
	/// Event Success
	/// </param>
	/// <param name="onError">
	/// Event Error
	/// </param>
	public static void GetApplications(GetApplicationsEventHandler onSuccess, BelviNiaEventHandler onError)
	{
		// No filter parameter is sent; the request has neither query nor body.
		var path = string.Concat("/applications");

		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e) 
		{
			if(onSuccess != null)
				onSuccess(s, ToGetApplicationsEventArgs(e.ToString()));
		}, onError, path, null, true, "GET");
	}
	#endregion
}
