/*
 * Runs each Send as a coroutine on this component over a Unity WWW request, then reports the
 * response text to onSuccess or the error to onError when it finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the requests of the ServiceManager, each as a coroutine over a WWW.
/// </summary>
public class WWWRequest : MonoBehaviour
{
	public void Send( string url, byte[] postData, Dictionary<string, string> headers, BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError )
	{
		// Returns at once; a callback runs in a later frame, after the request completes.
		StartCoroutine( Run( url, postData, headers, onSuccess, onError ) );
	}

	private IEnumerator Run( string url, byte[] postData, Dictionary<string, string> headers, BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError )
	{
		WWW mRequest = new WWW( url, postData, headers );

		yield return mRequest;

		// A null or empty error counts as success, whatever the response text.
		if( string.IsNullOrEmpty( mRequest.error ) )
		{
			if( onSuccess != null )
				onSuccess( this, new BelviNiaEventArgs( mRequest.text, null ) );
		}
		else
		{
			// The response body follows the error when there is one, e.g. error "404 Not Found"
			// and body "x" give "404 Not Found x".
			string mMessage = string.IsNullOrEmpty( mRequest.text ) ? mRequest.error : mRequest.error + " " + mRequest.text;

			// A null handler drops the outcome silently.
			if( onError != null )
				onError( this, new BelviNiaEventArgs( mMessage, new Exception( mRequest.error ) ) );
		}
	}
}
