using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Achievement services
/// this class is a mediator between the achievement requests
/// and the <see cref="ServiceManager"/>
/// </summary>
public class AchievementServices
{

	#region Methods of Achievement Services
	

	private static CreateAchievementEventArgs ToCreateAchievementEventArgs(string data)
	{
		try
		{

			// obtain response
			var deserealized = MiniJSON.JsonDecode(data) as Hashtable;
			var response = deserealized["response"] as Hashtable;
			
			if(response.ContainsKey("achievement_id"))
			{
				return new CreateAchievementEventArgs(response["achievement_id"].ToString(), 
				                                      true,  
				                                      null);
			}
			else
			{
				return new CreateAchievementEventArgs(false, data);
			}
			
		}
		catch(Exception err)
		{	
			Assets.Scripts.Tools.Utils.Log(err.ToString());
			return new CreateAchievementEventArgs(false, data);
		}
	}

	private static GetAchievementsEventArgs ToGetAchievementsEventArgs(string data)
	{
		try
		{
			// obtain response
			var deserealized = MiniJSON.JsonDecode(data) as Hashtable;
			var response = deserealized["response"] as Hashtable;
			
			
			var achivementsArrayList = response["data"] as ArrayList;
			CyvaTia.Achievement[] achievements = new CyvaTia.Achievement[achivementsArrayList.Count];
			
			string selectedLocal = "fr";
			
			
			for (int i = 0; i < achivementsArrayList.Count; i++)
			{
				var deserealizedAchievement = achivementsArrayList[i] as Hashtable;
				var newAchievement = new CyvaTia.Achievement ();
			
				newAchievement.AchievementCode = ServiceManager.Instance.DecodeString(deserealizedAchievement, "achievement_code");
				newAchievement.AchievementID = ServiceManager.Instance.DecodeString(deserealizedAchievement, "achievement_id");
				newAchievement.Value = ServiceManager.Instance.DecodeInteger(deserealizedAchievement, "value");
				newAchievement.IsUnlocked = ServiceManager.Instance.DecodeBool(deserealizedAchievement, "achievement_has_been_unlocked_by_user");
				newAchievement.IsHidden = ServiceManager.Instance.DecodeBool(deserealizedAchievement, "is_hidden");
				
				newAchievement.DescriptionsAfter = ServiceManager.Instance.DecodeKeyValueArray(deserealizedAchievement, "description_after", "locale", "content");
				newAchievement.Titles = ServiceManager.Instance.DecodeKeyValueArray(deserealizedAchievement, "title", "locale", "content");
				newAchievement.DescriptionsBefore = ServiceManager.Instance.DecodeKeyValueArray(deserealizedAchievement, "description_before", "locale", "content");
				
				if(newAchievement.Titles != null && newAchievement.Titles.Length > 0)
				{
					for (int j = 0; j < newAchievement.Titles.Length; j++) 
					{
						if(newAchievement.Titles[j].Key == selectedLocal)
						{
							newAchievement.Title = newAchievement.Titles[j].Value;
						}
					}
				}
				else
				{
					newAchievement.Title = string.Empty;
				}
				
				if(newAchievement.DescriptionsAfter != null && newAchievement.DescriptionsAfter.Length > 0)
				{
					for (int j = 0; j < newAchievement.DescriptionsAfter.Length; j++) 
					{
						if(newAchievement.DescriptionsAfter[j].Key == selectedLocal)
						{
							newAchievement.DescriptionAfter = newAchievement.DescriptionsAfter[j].Value;
						}
					}
				}
				else
				{
					newAchievement.DescriptionAfter = string.Empty;
				}
				
				if(newAchievement.DescriptionsBefore != null && newAchievement.DescriptionsBefore.Length > 0)
				{
					for (int j = 0; j < newAchievement.DescriptionsBefore.Length; j++) 
					{
						if(newAchievement.DescriptionsBefore[j].Key == selectedLocal)
						{
							newAchievement.DescriptionBefore = newAchievement.DescriptionsBefore[j].Value;
						}
					}
				}
				else
				{
					newAchievement.DescriptionBefore = string.Empty;
				}
				
				achievements[i] = newAchievement;
			}
			
			return new GetAchievementsEventArgs(achievements, true);
			
		}
		catch(Exception err)
		{	
			Assets.Scripts.Tools.Utils.Log(err.Message);
			return new GetAchievementsEventArgs(data, false);
		}
	}


	/// <summary>
	/// Create an achievement.
	/// </summary>
	/// <param name="onSuccess">
	/// event Successfully
	/// </param>
	/// <param name="onError">
	/// Event Error
	/// </param>
	/// <param name="appId">
	/// Application identifier.
	/// </param>
	/// <param name="achievementCode">
	/// Achievement code.
	/// </param>
	/// <param name="titles">
	/// Title list.
	/// </param>
	/// <param name="descriptionsBefore">
	/// DescriptionsBefore list.
	/// </param>
	/// <param name="descriptionsAfter">
	/// DescriptionsAfter list.
	/// </param>
	/// <param name="value">
	/// Value POINT of the achievement.
	/// </param>
	/// <param name="isHidden">
	/// Is hidden.
	/// </param>
	public static void Create (CreateAchievementEventHandler onSuccess, BelviNiaEventHandler onError, string appId, string achievementCode, KeyValue[] titles, KeyValue[] descriptionsBefore, KeyValue[] descriptionsAfter, int value, bool isHidden = false)
	{
		var path = "/achievement"; 
		var parameters = new Hashtable();
		
		parameters.Add("app_id", appId);
		parameters.Add("achievement_code", achievementCode);
		parameters.Add("title", ServiceManager.Instance.CreateKeyValueArrayList(titles ,"locale" ,"content"));
		parameters.Add("description_before", ServiceManager.Instance.CreateKeyValueArrayList(descriptionsBefore ,"locale" ,"content"));
		parameters.Add("description_after", ServiceManager.Instance.CreateKeyValueArrayList(descriptionsAfter ,"locale" ,"content"));
		parameters.Add("value", value.ToString());
		parameters.Add("is_hidden", isHidden.ToString().ToLower());
		
		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e) 
		{
			if(onSuccess != null)
				onSuccess(s, ToCreateAchievementEventArgs(e.ToString()));
		}, onError, path, parameters, true, "POST");
	}

	/// <summary>
	/// Update an achievement.
	/// </summary>
	/// <param name="onSuccess">
	/// event Successfully
	/// </param>
	/// <param name="onError">
	/// Event Error
	/// </param>
	/// <param name="appId">
	/// Application identifier.
	/// </param>
	/// <param name="achievementID">
	/// Achievement identifier.
	/// </param>
	/// <param name="achievementCode">
	/// Achievement code.
	/// </param>
	/// <param name="titles">
	/// Title list.
	/// </param>
	/// <param name="descriptionsBefore">
	/// DescriptionsBefore list.
	/// </param>
	/// <param name="descriptionsAfter">
	/// DescriptionsAfter list.
	/// </param>
	/// <param name="value">
	/// Value POINT of the achievement.
	/// </param>
	/// <param name="isHidden">
	/// Is hidden.
	/// </param>
	public static void Update (CreateAchievementEventHandler onSuccess, BelviNiaEventHandler onError, string appId, string achievementID, string achievementCode, KeyValue[] titles, KeyValue[] descriptionsBefore, KeyValue[] descriptionsAfter, int value, bool isHidden = false)
	{
		var path = "/achievement";
		
		var parameters = new Hashtable();
		parameters.Add("app_id", appId);
		parameters.Add("achievement_id", achievementID);
		parameters.Add("achievement_code", achievementCode);
		parameters.Add("title", ServiceManager.Instance.CreateKeyValueArrayList(titles,"locale","content"));
		parameters.Add("description_before", ServiceManager.Instance.CreateKeyValueArrayList(descriptionsBefore,"locale","content"));
		parameters.Add("description_after", ServiceManager.Instance.CreateKeyValueArrayList(descriptionsAfter,"locale","content"));
		parameters.Add("value", value.ToString());
		parameters.Add("is_hidden", isHidden.ToString().ToLower());
		
		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e) 
		{
			if(onSuccess != null)
				onSuccess(s, ToCreateAchievementEventArgs(e.ToString()));
		}, onError, path, parameters, true, "PUT");
	}

	/// <summary>
	/// Unlock the specified achievement.
	/// </summary>
	/// <param name="onSuccess">
	/// Event Successfully
	/// </param>
	/// <param name="onError">
	/// Event Error
	/// </param>
	/// <param name="achievementCode">
	/// Achievement code.
	/// </param>
	public static void Unlock (BooleanEventHandler onSuccess, BelviNiaEventHandler onError, string achievementCode)
	{
		var path = "/achievement/unlock?achievement_code=" + achievementCode;
		
		var parameters = new Hashtable();
		parameters.Add("achievement_code", achievementCode);
		
		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e) 
		{
			if(onSuccess != null)
				onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
		}, onError, path, parameters, true, "POST");
	}

	/// <summary>
	/// Lock the specified achievement.
	/// </summary>
	/// <param name="onSuccess">
	/// event Successfully
	/// </param>
	/// <param name="onError">
	/// Event Error
	/// </param>
	/// <param name="achievementCode">
	/// Achievement code.
	/// </param>
	public static void Lock (BooleanEventHandler onSuccess, BelviNiaEventHandler onError, string achievementCode)
	{
		var path = "/achievement/lock?achievement_code=" + achievementCode;
		
		var parameters = new Hashtable();
		parameters.Add("achievement_code", achievementCode);
		
		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e) 
		{
			if(onSuccess != null)
				onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
		}, onError, path, parameters, true, "POST");
	}


	/// <summary>
	/// Deletes the achievement.
	/// </summary>
	/// <param name="onSuccess">
	/// Event Successfully
	/// </param>
	/// <param name="onError">
	/// Event Error
	/// </param>
	/// <param name="appId">
	/// Application identifier.
	/// </param>
	/// <param name="achievementCode">
	/// Achievement code.
	/// </param>
	public static void DeleteAchievement (BooleanEventHandler onSuccess, BelviNiaEventHandler onError, string appId, string achievementCode)
	{
		var path = string.Concat("/achievement?app_id=",appId,"&achievement_code=", achievementCode);

		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e) 
		{
			if(onSuccess != null)
				onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
		}, onError, path, null, true, "DELETE");
	}


	/// <summary>
	/// Gets the achievements for the specified application id and the specified account id.
	/// </summary>
	/// <param name="onSuccess">
	/// Event Successfully
	/// </param>
	/// <param name="onError">
	/// Event Error
	/// </param>
	/// <param name="appId">
	/// Application identifier.
	/// </param>
	/// <param name="hiddenIncluded">
	/// Hidden achievements included.
	/// </param>
	/// <param name="accountID">
	/// Account identifier.
	/// </param>
	public static void GetAchievements (GetAchievementsEventHandler onSuccess, BelviNiaEventHandler onError, string appId, string accountID, bool hiddenIncluded = true)
	{
		var path = string.Concat("/achievement_list?app_id=", appId, "&account_id=", accountID, "&hidden_included=", hiddenIncluded.ToString().ToLower());
		
		ServiceManager.Instance.ProcessRequest(delegate(object s, BelviNiaEventArgs e) 
		{
			if(onSuccess != null)
				onSuccess(s, ToGetAchievementsEventArgs(e.ToString()));
		}, onError, path, null, true, "GET");
	}

	#endregion
	
	
}
