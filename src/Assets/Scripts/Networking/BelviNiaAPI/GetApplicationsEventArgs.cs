/*
 * Carries the result of reading the applications to its handler: success flag, applications
 * returned and error message, printable in one line.
 */
using System;
using System.Text;

/// <summary>
/// Get applications event arguments.
/// </summary>
public class GetApplicationsEventArgs : EventArgs
{
	/// <summary>
	/// Defaults to failure and leaves Applications null.
	/// </summary>
	public GetApplicationsEventArgs( string ErrorMessage, bool IsSucceed = false )
	{
		this.ErrorMessage = ErrorMessage;
		this.IsSucceed = IsSucceed;
	}

	/// <summary>
	/// Defaults to success with a null ErrorMessage.
	/// </summary>
	public GetApplicationsEventArgs( BelviNiaApplication[] Applications, bool IsSucceed = true )
	{
		this.Applications = Applications;
		this.IsSucceed = IsSucceed;
	}

	public bool IsSucceed { get; set; }

	public BelviNiaApplication[] Applications { get; set; }

	public String ErrorMessage { get; set; }

	public override string ToString ()
	{
		StringBuilder mApplicationsBuilder = new StringBuilder();

		// A null array prints as an empty field; elements are joined with no separator.
		if ( Applications != null )
		{
			for( int i = 0; i < Applications.Length; i++ )
				mApplicationsBuilder.Append( Applications[i] );
		}

		return string.Format ("[GetApplicationsEventArgs: IsSucceed={0}, Applications={1}, ErrorMessage={2}]", IsSucceed, mApplicationsBuilder.ToString(), ErrorMessage );
	}
}
