using System;

/// <summary>
/// BelviNia event arguments.
/// </summary>
public class BelviNiaEventArgs : EventArgs
{
	/// <summary>
	/// Initializes a new instance of the <see cref="BelviNiaEventArgs"/> class.
	/// </summary>
	public BelviNiaEventArgs ()
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="BelviNiaEventArgs"/> class.
	/// </summary>
	/// <param name='Message'>
	/// Message.
	/// </param>
	/// <param name='Exception'>
	/// Exception.
	/// </param>
	public BelviNiaEventArgs( string Message, Exception Exception )
	{
		// The parameterless constructor leaves both Message and Exception null.
		this.Message = Message;
		this.Exception = Exception;
	}
	
	/// <summary>
	/// Gets or sets the exception.
	/// </summary>
	/// <value>
	/// The exception.
	/// </value>
	public Exception Exception { get; set; }

	/// <summary>
	/// Gets or sets the message.
	/// </summary>
	/// <value>
	/// The message.
	/// </value>
	public String Message { get; set; }
	
	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="BelviNiaEventArgs"/>.
	/// </summary>
	/// <returns>
	/// A <see cref="System.String"/> that represents the current <see cref="BelviNiaEventArgs"/>.
	/// </returns>
	public override string ToString ()
	{
		// Only Message is returned, so a null Message gives null and the Exception never appears.
		return Message;
	}
}
