using System;
using System.Text;

/// <summary>
/// Profile event arguments.
/// </summary>
public class ProfileEventArgs : EventArgs
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ProfileEventArgs"/> class.
	/// </summary>
	public ProfileEventArgs ()
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="ProfileEventArgs"/> class.
	/// </summary>
	/// <param name='ErrorMessage'>
	/// Error message.
	/// </param>
	/// <param name='IsSucceed'>
	/// Is succeed.
	/// </param>
	public ProfileEventArgs( string ErrorMessage, bool IsSucceed = false )
	{
		// This overload defaults IsSucceed to false and the array overload defaults it to true. A
		// bare null argument is ambiguous between them and must be cast.
		this.ErrorMessage = ErrorMessage;
		this.IsSucceed = IsSucceed;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="ProfileEventArgs"/> class.
	/// </summary>
	/// <param name='Profiles'>
	/// Profiles.
	/// </param>
	/// <param name='IsSucceed'>
	/// Is succeed.
	/// </param>
	public ProfileEventArgs( Profile[] Profiles, bool IsSucceed = true )
	{
		this.Profiles = Profiles;
		this.IsSucceed = IsSucceed;
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether this instance is succeed.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is succeed; otherwise, <c>false</c>.
	/// </value>
	public bool IsSucceed { get; set; }
	
	/// <summary>
	/// Gets or sets the profiles.
	/// </summary>
	/// <value>
	/// The profiles.
	/// </value>
	public Profile[] Profiles { get; set; }
	
	/// <summary>
	/// Gets or sets the error message.
	/// </summary>
	/// <value>
	/// The error message.
	/// </value>
	public String ErrorMessage { get; set; }

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="ProfileEventArgs"/>.
	/// </summary>
	/// <returns>
	/// A <see cref="System.String"/> that represents the current <see cref="ProfileEventArgs"/>.
	/// </returns>
	public override string ToString ()
	{
		// Profiles are joined with no separator. A null array formats as empty text and an empty
		// one as "Profile[]".
		if ( Profiles != null && Profiles.Length > 0 )
		{
			StringBuilder mProfileBuilder = new StringBuilder();
			
			for( int i = 0; i < Profiles.Length; i++ )
				mProfileBuilder.Append( Profiles[i] );
			
			return string.Format ("[ProfileEventArgs: IsSucceed={0}, Profiles={1}, ErrorMessage={2}]", IsSucceed, mProfileBuilder.ToString(), ErrorMessage );
		}
		else
			return string.Format ("[ProfileEventArgs: IsSucceed={0}, Profiles={1}, ErrorMessage={2}]", IsSucceed, Profiles, ErrorMessage );
	}
}
