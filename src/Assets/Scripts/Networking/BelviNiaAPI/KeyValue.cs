using System;

/// <summary>
/// A key and its value, as the server sends localized texts and profile properties.
/// </summary>
public class KeyValue
{
	/// <summary>
	/// Either part may be null when a decoded item lacks that field.
	/// </summary>
	public KeyValue( string Key, string Value )
	{
		this.Key = Key;
		this.Value = Value;
	}

	public string Key { get; set; }

	public string Value { get; set; }

	public override string ToString ()
	{
		return string.Format ("[KeyValue: Key={0}, Value={1}]", Key, Value );
	}
}
