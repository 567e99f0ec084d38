using System;
using System.Collections;
using Assets.Scripts.Tools;

/// <summary>
/// Account services.
/// </summary>
public class AccountServices
{	
	/// <summary>
	/// Create session event arguments and session.
	/// </summary>
	/// <param name='data'>
	/// Data.
	/// </param>
	/// <param name='createSession'>
	/// Create session.
	/// </param>
	/// <param name='refreshAccessTokenIfExists'>
	/// Refresh access token if exists.
	/// </param>
	private static SessionEventArgs CreateSessionEventArgs( String data, bool createSession = true, bool refreshAccessTokenIfExists = true )
	{
		// Parses a session reply shaped as {"response": {account_id, app_id, session_id,
		// expiration_time}}. A missing key or a non-object "response" yields null from the
		// Hashtable indexer or the cast, so the ToString call throws inside this try.
		try
		{
			var hashData = MiniJSON.JsonDecode( data ) as Hashtable;
			var reponse = hashData[ "response" ] as Hashtable;
			// All four fields are read before CurrentSession is touched, so a malformed reply
			// never replaces an existing session.
			var sessionEventArgs = new SessionEventArgs( reponse[ "account_id" ].ToString(), reponse[ "app_id" ].ToString(), reponse[ "session_id" ].ToString(), reponse[ "expiration_time" ].ToString() );
			
			// Every caller in this class keeps the default of true, so each successful login or
			// connect replaces CurrentSession.
			if( createSession )
				ServiceManager.Instance.CurrentSession = new Session( sessionEventArgs.SessionID, sessionEventArgs.AccountID, sessionEventArgs.ApplicationID, sessionEventArgs.ExpirationTime );

			return sessionEventArgs;
		}
		catch( Exception ex )
		{
			// Failure is returned rather than thrown, so the caller's onSuccess still runs and
			// must check IsSucceed. ErrorMessage then holds the raw reply text.
			Utils.Log( ex.Message );
			return new SessionEventArgs( data );
		}
	}
	
	/// <summary>
	/// Creates the session from JSON.
	/// </summary>
	/// <param name='data'>
	/// Data.
	/// </param>
	public static void CreateSessionFromJSON( String data )
	{
		// Unlike CreateSessionEventArgs, this reads the four fields from the top level of the
		// object, not from "response". On failure it only logs, and CurrentSession stays as it
		// was.
		try
		{
			var hashData = MiniJSON.JsonDecode( data ) as Hashtable;
			
			var sessionEventArgs = new SessionEventArgs( hashData[ "account_id" ].ToString(), hashData[ "app_id" ].ToString(), hashData[ "session_id" ].ToString(), hashData[ "expiration_time" ].ToString() );

			ServiceManager.Instance.CurrentSession = new Session( sessionEventArgs.SessionID, sessionEventArgs.AccountID, sessionEventArgs.ApplicationID, sessionEventArgs.ExpirationTime );
		}
		catch( Exception ex )
		{
			Utils.Log( ex.Message );
		}
	}
	
	/// <summary>
	/// Toes the account event arguments.
	/// </summary>
	/// <returns>
	/// The account event arguments.
	/// </returns>
	/// <param name='data'>
	/// Data.
	/// </param>
	private static AccountEventArgs ToAccountEventArgs( String data )
	{
		// Only the first element of the "response" array is used. An empty array throws
		// ArgumentOutOfRangeException and a non-array "response" leaves mReponse null; both end in
		// the catch.
		try
		{
			var mHashData = MiniJSON.JsonDecode( data ) as Hashtable;
			var mReponse = mHashData[ "response" ] as ArrayList;
			var mAccount = mReponse[ 0 ] as Hashtable;
			
			return new AccountEventArgs
			{
				AccountID = ServiceManager.Instance.DecodeString( mAccount, "account_id" ),
				PhoneNumber = ServiceManager.Instance.DecodeString( mAccount, "phone_number" ),
				UpdateTime = ServiceManager.Instance.DecodeString( mAccount, "update_time" ),
	            PictureID = ServiceManager.Instance.DecodeString( mAccount, "picture_id" ),
	            Locale = ServiceManager.Instance.DecodeString( mAccount, "locale" ),
	            PictureUrl = ServiceManager.Instance.DecodeString( mAccount, "picture_url" ),
	            CreationTime = ServiceManager.Instance.DecodeString( mAccount, "creation_time" ),
	            FullName = ServiceManager.Instance.DecodeString( mAccount, "fullname" ),
	            EmailAddress = ServiceManager.Instance.DecodeString( mAccount, "email_address" ),
	            IsConnected = ServiceManager.Instance.DecodeBool( mAccount, "is_connected" ),
	            IsSucceed = true
			};
		}
		catch( Exception ex )
		{
			Utils.Log( ex.Message );
			return new AccountEventArgs( data );
		}
	}
	
	/// <summary>
	/// Login the specified onSuccess, onError, email and password.
	/// </summary>
	/// <param name='onSuccess'>
	/// On success.
	/// </param>
	/// <param name='onError'>
	/// On error.
	/// </param>
	/// <param name='email'>
	/// Email.
	/// </param>
	/// <param name='password'>
	/// Password.
	/// </param>
	public static void Login
	(		
		SessionEventHandler onSuccess,
		BelviNiaEventHandler onError,
		string email,
		string password
	)
	{
		// Login, Connect and the ConnectWith methods all POST to "/session", and each reply goes
		// through CreateSessionEventArgs.
		string mActionBarUrl = "/session";
		
		var mArguments = new Hashtable();				
		mArguments.Add( "email_address", email );
		mArguments.Add( "password", password );
			
		// The reply is parsed only inside the null check, so with a null onSuccess the request is
		// still sent but CurrentSession is never updated.
		ServiceManager.Instance.ProcessRequest( ( s, e ) =>
		{
			if( onSuccess != null )
				onSuccess( s, CreateSessionEventArgs( e.ToString() ) );
		}, onError, mActionBarUrl, mArguments, false, "POST" );		
	}
	
	/// <summary>
	/// Connect the specified onSuccess, onError, provider_name, consumer_key, consumer_secret, access_token, request_token, token_secret, protocol_version and expiration_time.
	/// </summary>
	/// <param name='onSuccess'>
	/// On success.
	/// </param>
	/// <param name='onError'>
	/// On error.
	/// </param>
	/// <param name='provider_name'>
	/// Provider_name.
	/// </param>
	/// <param name='consumer_key'>
	/// Consumer_key.
	/// </param>
	/// <param name='consumer_secret'>
	/// Consumer_secret.
	/// </param>
	/// <param name='access_token'>
	/// Access_token.
	/// </param>
	/// <param name='request_token'>
	/// Request_token.
	/// </param>
	/// <param name='token_secret'>
	/// Token_secret.
	/// </param>
	/// <param name='protocol_version'>
	/// Protocol_version.
	/// </param>
	/// <param name='expiration_time'>
	/// Expiration_time.
	/// </param>
	public static void Connect
	(		
		SessionEventHandler onSuccess,
		BelviNiaEventHandler onError,
		string provider_name,
		string consumer_key,
		string consumer_secret,
		string access_token,
		string request_token,
		string token_secret,
		string protocol_version,
		string expiration_time = null
	)
	{
		string mActionBarUrl = "/session";
		
		var mArguments = new Hashtable();				
		// A null provider_name throws NullReferenceException here, before any request is sent. The
		// other null values are added as they are.
		mArguments.Add( "provider_name", provider_name.ToString() );
		mArguments.Add( "consumer_key", consumer_key );
		mArguments.Add( "consumer_secret", consumer_secret );
		mArguments.Add( "access_token", access_token );
		mArguments.Add( "request_token", request_token );
		mArguments.Add( "token_secret", token_secret );
		mArguments.Add( "protocol_version", protocol_version );

		// The key is left out entirely when no expiration time is given.
		if( expiration_time != null )
			mArguments.Add( "expiration_time", expiration_time );

		ServiceManager.Instance.ProcessRequest( ( s, e ) =>
		{
			if( onSuccess != null )
				onSuccess( s, CreateSessionEventArgs( e.ToString() ) );
		}, onError, mActionBarUrl, mArguments, false, "POST" );		
	}
	
	/// <summary>
	/// Connects the with facebook.
	/// </summary>
	/// <param name='onSuccess'>
	/// On success.
	/// </param>
	/// <param name='onError'>
	/// On error.
	/// </param>
	/// <param name='accessToken'>
	/// Access token.
	/// </param>
	/// <param name='userID'>
	/// User I.
	/// </param>
	public static void ConnectWithFacebook
	(
		SessionEventHandler onSuccess,
		BelviNiaEventHandler onError,
		string accessToken,
		string userID
	)
	{
		string mActionBarUrl = "/session";
		// Whole seconds since the Unix epoch, truncated to int; one day after the epoch gives
		// 86400. Two calls within the same second get the same id.
		var mRequestId = (int) ( DateTime.UtcNow.Subtract( new DateTime (1970, 1, 1)) ).TotalSeconds;
		
		var mArguments = new Hashtable();
		mArguments.Add("provider_name", "facebook" );
		mArguments.Add("access_token", accessToken );
		mArguments.Add("user_id", userID );
		mArguments.Add("request_id", string.Empty + mRequestId);

		ServiceManager.Instance.ProcessRequest( ( s, e ) =>
		{
			if( onSuccess != null )
				onSuccess( s, CreateSessionEventArgs( e.ToString() ) );
		}, onError, mActionBarUrl, mArguments, false, "POST" );	
	}

	/// <summary>
	/// Connects the with france TV.
	/// </summary>
	/// <param name='onSuccess'>
	/// On success.
	/// </param>
	/// <param name='onError'>
	/// On error.
	/// </param>
	/// <param name='accessToken'>
	/// Access token.
	/// </param>
	/// <param name='userID'>
	/// User I.
	/// </param>
	public static void ConnectWithFranceTV
	(
		SessionEventHandler onSuccess,
		BelviNiaEventHandler onError,
		string accessToken,
		string userID
	)
	{
		string mActionBarUrl = "/session";
		var mArguments = new Hashtable();
		// Unlike the facebook variant, no request_id is sent.
		mArguments.Add("provider_name", "franceTV" );
		mArguments.Add("access_token", accessToken );
		mArguments.Add("user_id", userID );
		
		ServiceManager.Instance.ProcessRequest( ( s, e ) =>
		{
			if( onSuccess != null )
				onSuccess( s, CreateSessionEventArgs( e.ToString() ) );
		}, onError, mActionBarUrl, mArguments, false, "POST" );	
	}
	
	/// <summary>
	/// Logout the specified onSuccess and onError.
	/// </summary>
	/// <param name='onSuccess'>
	/// On success.
	/// </param>
	/// <param name='onError'>
	/// On error.
	/// </param>
	public static void Logout
	(		
		BooleanEventHandler onSuccess,
		BelviNiaEventHandler onError
	)
	{
		string mActionBarUrl = "/session";
			
		// This sends no arguments and uses DELETE; CurrentSession is not cleared in this method.
		ServiceManager.Instance.ProcessRequest( ( s, e ) =>
		{
			if( onSuccess != null )
				onSuccess( s, ServiceManager.Instance.ToBooleanEventArgs( e.ToString() ) );
		}, onError, mActionBarUrl, null, true, "DELETE" );		
	}
	
	/// <summary>
	/// Register the specified onSuccess, onError, name, email, password and accountType.
	/// </summary>
	/// <param name='onSuccess'>
	/// On success.
	/// </param>
	/// <param name='onError'>
	/// On error.
	/// </param>
	/// <param name='name'>
	/// Name.
	/// </param>
	/// <param name='email'>
	/// Email.
	/// </param>
	/// <param name='password'>
	/// Password.
	/// </param>
	/// <param name='accountType'>
	/// Account type.
	/// </param>
	public static void Register
	(		
		BooleanEventHandler onSuccess,
		BelviNiaEventHandler onError,
		string name,
		string email,
		string password,
		string accountType,
		string gender = "male"
	)
	{
		string mActionBarUrl = "/account";
		
		var mArguments = new Hashtable();				
		mArguments.Add( "fullname", name );
		mArguments.Add( "email_address", email );
		mArguments.Add( "password", password );
		mArguments.Add( "account_type", accountType );
		// gender is "male" whenever the caller omits it.
		mArguments.Add( "gender", gender );
			
		ServiceManager.Instance.ProcessRequest( ( s, e ) =>
		{
			if( onSuccess != null )
				onSuccess( s, ServiceManager.Instance.ToBooleanEventArgs( e.ToString() ) );
		}, onError, mActionBarUrl, mArguments, false, "POST" );		
	}
	
	/// <summary>
	/// Registers the with facebook.
	/// </summary>
	/// <param name='onSuccess'>
	/// On success.
	/// </param>
	/// <param name='onError'>
	/// On error.
	/// </param>
	/// <param name='accessToken'>
	/// Access token.
	/// </param>
	/// <param name='userID'>
	/// User I.
	/// </param>
	public static void RegisterWithFacebook
	(		
		BooleanEventHandler onSuccess,
		BelviNiaEventHandler onError,
		string accessToken,
		string userID
	)
	{
		string mActionBarUrl = "/account";
		
		var mArguments = new Hashtable();
		// This posts to "/account", not "/session", and reduces the reply to a BooleanEventArgs,
		// so no session is created.
		mArguments.Add("provider_name", "facebook" );
		mArguments.Add("access_token", accessToken );
		mArguments.Add("user_id", userID );
			
		ServiceManager.Instance.ProcessRequest( ( s, e ) =>
		{
			if( onSuccess != null )
				onSuccess( s, ServiceManager.Instance.ToBooleanEventArgs( e.ToString() ) );
		}, onError, mActionBarUrl, mArguments, false, "POST" );		
	}
	
	/// <summary>
	/// Changes the password.
	/// </summary>
	/// <param name='onSuccess'>
	/// On success.
	/// </param>
	/// <param name='onError'>
	/// On error.
	/// </param>
	/// <param name='oldPassword'>
	/// Old password.
	/// </param>
	/// <param name='newPassword'>
	/// New password.
	/// </param>
	public static void ChangePassword
	(		
		BooleanEventHandler onSuccess,
		BelviNiaEventHandler onError,
		string oldPassword,
		string newPassword
	)
	{
		string mActionBarUrl = "/account/password";
		
		var mArguments = new Hashtable();				
		mArguments.Add( "old_password", oldPassword );
		mArguments.Add( "new_password", newPassword );
			
		ServiceManager.Instance.ProcessRequest( ( s, e ) =>
		{
			if( onSuccess != null )
				onSuccess( s, ServiceManager.Instance.ToBooleanEventArgs( e.ToString() ) );
		}, onError, mActionBarUrl, mArguments, true, "PUT" );		
	}
	
	/// <summary>
	/// Resets the password request.
	/// </summary>
	/// <param name='onSuccess'>
	/// On success.
	/// </param>
	/// <param name='onError'>
	/// On error.
	/// </param>
	/// <param name='email_address'>
	/// Email_address.
	/// </param>
	private static void ResetPasswordRequest
	(		
		BelviNiaEventHandler onSuccess,
		BelviNiaEventHandler onError,
		string email_address
	)
	{
		string mActionBarUrl = "/account/password/reset/request";
		
		var mArguments = new Hashtable();				
		mArguments.Add( "email_address", email_address );

		// The caller's handlers are passed straight through, so onSuccess receives the unparsed
		// reply.
		ServiceManager.Instance.ProcessRequest( onSuccess, onError, mActionBarUrl, mArguments, true, "POST" );		
	}
	
	/// <summary>
	/// Resets the password.
	/// </summary>
	/// <param name='onSuccess'>
	/// On success.
	/// </param>
	/// <param name='onError'>
	/// On error.
	/// </param>
	/// <param name='email'>
	/// Email.
	/// </param>
	/// <param name='newPassword'>
	/// New password.
	/// </param>
	public static void ResetPassword
	(		
		BooleanEventHandler onSuccess,
		BelviNiaEventHandler onError,
		string email,
		string newPassword
	)
	{
		// The reset needs the request_id from the reset-request reply, so the second request is
		// built and sent inside the first one's success handler. Both steps share onError.
		ResetPasswordRequest( ( s, e ) =>
		{			
			string mActionBarUrl = "/account/password/reset";
			var mArguments = new Hashtable();
			
			try
			{
				var mHashData = MiniJSON.JsonDecode( e.ToString() ) as Hashtable;
				var mReponse = mHashData[ "response" ] as Hashtable;					
				mArguments.Add( "request_id", mReponse[ "request_id" ].ToString() );				
			}
			catch( Exception ex )
			{
				Utils.Log( ex.Message );
			}			
				
			mArguments.Add( "new_password", newPassword );

			ServiceManager.Instance.ProcessRequest( ( s2, e2 ) =>
			{
				if( onSuccess != null )
					onSuccess( s2, ServiceManager.Instance.ToBooleanEventArgs( e2.ToString() ) );
			}, onError, mActionBarUrl, mArguments, true, "POST" );
			
		}, onError, email );		
	}
	
	/// <summary>
	/// Gets the account info.
	/// </summary>
	/// <param name='onSuccess'>
	/// On success.
	/// </param>
	/// <param name='onError'>
	/// On error.
	/// </param>
	/// <param name='ids'>
	/// Identifiers.
	/// </param>
	public static void GetAccountInfo
	(		
		AccountEventArgsEventHandler onSuccess,
		BelviNiaEventHandler onError,
		string ids,
		int startTime = 0
	)
	{
		// ids goes into both the query string and the arguments. start_time is added to both only
		// when positive; with ids "a,b" and startTime 5 the URL is
		// "/account?ids=a,b&start_time=5".
		string mActionBarUrl = "/account?ids=" + ids;
		
		if( startTime > 0 )
			mActionBarUrl += "&start_time=" + startTime;
		
		var mArguments = new Hashtable();				
		mArguments.Add( "ids", ids );
		
		if( startTime > 0 )
			mArguments.Add( "start_time", "" + startTime );
			
		ServiceManager.Instance.ProcessRequest( ( s, e ) =>
		{
			if( onSuccess != null )
				onSuccess( s, AccountServices.ToAccountEventArgs( e.ToString() ) );
		}, onError, mActionBarUrl, mArguments, true, "GET" );		
	}
}
