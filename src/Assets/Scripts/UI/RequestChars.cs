/*
 * At Start, asks the assigned font to add every character of text, at the given size and style, to
 * its texture; with no font assigned it does nothing.
 */
using UnityEngine;

public class RequestChars : MonoBehaviour
{
	public Font font;
  	public FontStyle style;
 	public string text = 
		"!\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnop" + 
		" qrstuvwxyz{|}~\u007F\u0080\u0081\u0082\u0083\u0084\u0086\u0087\u0088\u0089\u008A\u008B\u008C\u008D\u008E\u008F\u0090\u0091\u0092\u0093\u0094\u0095\u0096\u0097\u0098\u0099\u009A\u009B\u009C\u009D\u009E\u009F\u00A0¡¢£¤¥¦§¨©ª«¬\u00AD®¯°±²³´µ¶·¸¹º»¼½¾¿ÀÁÂÃÄÅÆÇÈÉ" + 
		"ÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõö÷øùúûüýþÿ";
	public int size = 20;
 	
	void Start ()
	{
		if (font != null)
		{
			font.RequestCharactersInTexture(text, size, style);
		}
	}
}
