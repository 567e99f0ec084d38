/*
 * Every request goes through SendRequest. It builds the URL from the base (or an explicit host)
 * and the path, sets the headers, and encodes the arguments. For a GET they go into the query
 * string; for any other method they become a JSON body. The result is handed to one WWWRequest
 * component, created on first need. Answers come back through the caller's handlers with the
 * manager as sender. The Decode helpers read values out of the decoded JSON tables and give a
 * default when a key is missing or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Service manager: sends the requests of the services to the BelviNia server and decodes its answers.
/// A request goes as JSON through the WWWRequest component; the server's base URL is the setting BELVINIA_URL.
/// The session goes in the header "X-Session-Id"; the HTTP method in "X-HTTP-Method-Override" (WWW only GETs and POSTs).
/// </summary>
public class ServiceManager
{
	/// <summary>
	/// Created on first use of Instance. Unlike the Singleton&lt;T&gt; managers, it is a plain
	/// object and is not attached to any scene.
	/// </summary>
	private static ServiceManager instance;

	public static ServiceManager Instance
	{
		get
		{
			if( instance == null )
				instance = new ServiceManager();

			return instance;
		}
	}

	/// <summary>
	/// The server's base URL: the setting BELVINIA_URL, this machine by default.
	/// </summary>
	public static string BaseURL
	{
		get
		{
			string mUrl = Environment.GetEnvironmentVariable( "BELVINIA_URL" );
			// An unset or empty setting falls back to the local address.
			return string.IsNullOrEmpty( mUrl ) ? "http://127.0.0.1:5080" : mUrl;
		}
	}

	public Session CurrentSession { get; set; }

	public WWWRequest RequestScript { get; set; }

	public void ProcessRequest( BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError, string path, Hashtable args, bool useSession, string httpMethod, string host = null )
	{
		// The same table is used twice: as query arguments for a GET and as the JSON body for any
		// other method.
		SendRequest( onSuccess, onError, path, args, args, useSession, httpMethod, host );
	}

	public void ProcessRequestArray( BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError, string path, ArrayList body, bool useSession, string httpMethod, string host )
	{
		// A list has no query form, so a GET sent through this carries neither arguments nor a
		// body.
		SendRequest( onSuccess, onError, path, null, body, useSession, httpMethod, host );
	}

	private void SendRequest( BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError, string path, Hashtable args, object body, bool useSession, string httpMethod, string host )
	{
		StringBuilder mUrl = new StringBuilder( ( string.IsNullOrEmpty( host ) ? BaseURL : host ).TrimEnd( '/' ) );
		mUrl.Append( path );

		var mHeaders = new Dictionary<string, string>();
		mHeaders[ "Content-Type" ] = "application/json";
		mHeaders[ "X-HTTP-Method-Override" ] = httpMethod;

		// With no current session, a session request still goes out, only without the session
		// header.
		if( useSession && CurrentSession != null )
			mHeaders[ "X-Session-Id" ] = CurrentSession.SessionID;

		byte[] mPostData = null;

		if( httpMethod == "GET" )
		{
			// a GET carries its arguments in the query string
			if( args != null )
			{
				foreach( DictionaryEntry mEntry in args )
				{
					string mKey = mEntry.Key.ToString();

					// A key already written in the path wins. For path "/a?id=3" with args {id:
					// 5}, the URL keeps id=3 only.
					if( path.Contains( "?" + mKey + "=" ) || path.Contains( "&" + mKey + "=" ) )
						continue;

					// The first added argument opens the query string with "?" unless the URL
					// already holds one.
					mUrl.Append( mUrl.ToString().Contains( "?" ) ? "&" : "?" );
					// Keys and values are escaped; a null value is sent as an empty one.
					mUrl.Append( Uri.EscapeDataString( mKey ) ).Append( "=" ).Append( Uri.EscapeDataString( mEntry.Value == null ? string.Empty : mEntry.Value.ToString() ) );
				}
			}
		}
		else
		{
			// A null body is sent as an empty JSON object rather than no body.
			mPostData = Encoding.UTF8.GetBytes( MiniJSON.JsonEncode( body != null ? body : new Hashtable() ) );
		}

		// The component's sender is replaced by this manager, and a null handler is simply
		// skipped.
		GetRequestScript().Send( mUrl.ToString(), mPostData, mHeaders, ( s, e ) =>
		{
			if( onSuccess != null )
				onSuccess( this, e );
		}, ( s, e ) =>
		{
			if( onError != null )
				onError( this, e );
		} );
	}

	private WWWRequest GetRequestScript()
	{
		if( RequestScript == null )
		{
			GameObject mRequestObject = new GameObject( "WWWRequest" );
			// Kept across scene loads, so a scene change does not destroy the component carrying
			// pending requests.
			UnityEngine.Object.DontDestroyOnLoad( mRequestObject );
			RequestScript = mRequestObject.AddComponent<WWWRequest>();
		}

		return RequestScript;
	}

	public string DecodeString( Hashtable data, string key )
	{
		// A missing key and a null value both give null.
		if( data == null || !data.ContainsKey( key ) || data[ key ] == null )
			return null;

		return data[ key ].ToString();
	}

	public bool DecodeBool( Hashtable data, string key )
	{
		if( data == null || !data.ContainsKey( key ) || data[ key ] == null )
			return false;

		object mValue = data[ key ];

		// A boolean is taken as is, a number is true when not zero, and text is true only for "1"
		// or "true" in any case; anything else is false.
		if( mValue is bool )
			return (bool) mValue;

		if( mValue is double )
			return (double) mValue != 0;

		string mText = mValue.ToString();
		return mText == "1" || mText.Equals( "true", StringComparison.OrdinalIgnoreCase );
	}

	public int DecodeInteger( Hashtable data, string key )
	{
		if( data == null || !data.ContainsKey( key ) || data[ key ] == null )
			return 0;

		// A number such as 2.5 is rounded to the nearest even integer, 2; text that is not a
		// number throws.
		return Convert.ToInt32( data[ key ] );
	}

	public KeyValue[] DecodeKeyValueArray( Hashtable data, string arrayKey, string keyField, string valueField )
	{
		ArrayList mArray = data == null ? null : data[ arrayKey ] as ArrayList;

		// An absent entry, or one that is not a list, gives null rather than an empty array.
		if( mArray == null )
			return null;

		KeyValue[] mKeyValues = new KeyValue[ mArray.Count ];

		for( int i = 0; i < mArray.Count; i++ )
		{
			// An item that is not an object yields a KeyValue whose key and value are both null.
			Hashtable mItem = mArray[ i ] as Hashtable;
			mKeyValues[ i ] = new KeyValue( DecodeString( mItem, keyField ), DecodeString( mItem, valueField ) );
		}

		return mKeyValues;
	}

	public Member[] DecodeMembersArray( Hashtable data, string arrayKey )
	{
		ArrayList mArray = data == null ? null : data[ arrayKey ] as ArrayList;

		if( mArray == null )
			return null;

		Member[] mMembers = new Member[ mArray.Count ];

		for( int i = 0; i < mArray.Count; i++ )
		{
			Hashtable mItem = mArray[ i ] as Hashtable;
			mMembers[ i ] = new Member( DecodeString( mItem, "update_time" ), DecodeString( mItem, "creation_time" ), DecodeString( mItem, "account_id" ), DecodeString( mItem, "member_role" ) );
		}

		return mMembers;
	}

	public ArrayList CreateKeyValueArrayList( KeyValue[] keyValues, string keyField, string valueField )
	{
		ArrayList mArray = new ArrayList();

		// Null input gives an empty list, unlike the decoders, which give null.
		if( keyValues == null )
			return mArray;

		for( int i = 0; i < keyValues.Length; i++ )
		{
			Hashtable mItem = new Hashtable();
			// The two field names must differ, since Hashtable.Add throws on a duplicate key.
			mItem.Add( keyField, keyValues[ i ].Key );
			mItem.Add( valueField, keyValues[ i ].Value );
			mArray.Add( mItem );
		}

		return mArray;
	}

	public BooleanEventArgs ToBooleanEventArgs( string data )
	{
		try
		{
			var mHashData = MiniJSON.JsonDecode( data ) as Hashtable;

			// Only a JSON true under "response" counts as success. A string "true" or a 1 is a
			// failure, with the raw answer as the error message.
			if( mHashData[ "response" ] is bool && (bool) mHashData[ "response" ] )
				return new BooleanEventArgs( true );

			return new BooleanEventArgs( false, data );
		}
		catch( Exception ex )
		{
			// Text that is not JSON, or an answer that is not an object (which leaves mHashData
			// null), ends here as a failure.
			Assets.Scripts.Tools.Utils.Log( ex.Message );
			return new BooleanEventArgs( false, data );
		}
	}
}
