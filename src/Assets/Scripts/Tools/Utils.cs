/*
 * Shared helpers and app startup. The Utils class offers logging that can be switched off, MD5 hex
 * digests, random guest credentials built from GUIDs, loading of text resources, and a decoder
 * that turns HTML hex entities and byte-per-character text back into readable strings. Controller
 * is a singleton whose Awake runs Init once. Init sets the asset resolution, loads the
 * localization files, picks a language from the system language and decides whether to optimize
 * for performance.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.Tools {
	public static class Utils {

		//===================VARIABLES==============================
		private static bool _useLogs = true;
		public static bool _useScreenLogs = false;
		public static StringBuilder DebugLogString = new StringBuilder();

		/// <summary>
		/// Characters from this set are saved at their index during decoding and written back at
		/// the end, so the decoding steps cannot alter them.
		/// </summary>
		private static string _handledNationalCharactersOriginal = "ÀàÁáÂâÃãÄäÅåÆæÈèÉéÊêËëÌìÍíÎîÏïÑñÒòÓóÔôÕõÖöÙùÚúÛûŨũÜüÿŸ";
		private static string _handledNationalCharacters = "ąćęłńóśźżĄĆĘŁŃÓŚŹŻ";

		/// <summary>
		/// Maps each character in _handledNationalCharacters to its plain ASCII letter, because
		/// most of them are above 255 and could not survive the cast to byte.
		/// </summary>
		private static Dictionary<char, char> _charsetConvert = new Dictionary<char, char>() {
			{ 'ą', 'a' }, { 'ć', 'c' }, { 'ę', 'e' }, { 'ł', 'l' }, { 'ń', 'n' }, { 'ó', 'o' }, { 'ś', 's' }, { 'ź', 'z' }, { 'ż', 'z' },
			{ 'Ą', 'A' }, { 'Ć', 'C' }, { 'Ę', 'E' }, { 'Ł', 'L' }, { 'Ń', 'N' }, { 'Ó', 'O' }, { 'Ś', 'S' }, { 'Ź', 'Z' }, { 'Ż', 'Z' }
		};

		//===================LOGS==============================

		public static void LogOnScreen(object _message) {
			// Appends to the shared buffer whatever the log flags are, joining entries with a
			// separator.
			DebugLogString.Append(_message + "   |   ");
		}

		public static void Log(object _message) {
			// Every Log method in this class forwards to Unity only while _useLogs is set.
			if (_useLogs) {
				UnityEngine.Debug.Log(_message);
			}
		}

		public static void Log(object _message, UnityEngine.Object context) {
			if (_useLogs) {
				UnityEngine.Debug.Log(_message, context);
			}
		}

		public static void LogWarning(object _message) {
			if (_useLogs) {
				UnityEngine.Debug.LogWarning(_message);
			}
		}

		public static void LogWarning(object _message, UnityEngine.Object context) {
			if (_useLogs) {
				UnityEngine.Debug.LogWarning(_message, context);
			}
		}

		public static void LogError(object _message) {
			if (_useLogs) {
				UnityEngine.Debug.LogError(_message);
			}
		}

		public static void LogError(object _message, UnityEngine.Object context) {
			if (_useLogs) {
				UnityEngine.Debug.LogError(_message, context);
			}
		}

		//===================HASHES==============================

		public static string Md5Sum(byte[] _byteArray) {
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] hashBytes = md5.ComputeHash(_byteArray);

			string hashString = string.Empty;
			foreach (byte hashByte in hashBytes) {
				// ToString with base 16 gives lowercase hex with no leading zero, so byte 0x0A
				// becomes "a" and then "0a". The 16 digest bytes therefore always give 32
				// characters.
				hashString += System.Convert.ToString(hashByte, 16).PadLeft(2, '0');
			}

			return hashString.PadLeft(32, '0');
		}

		public static string Md5Sum(string strToEncrypt) {
			UTF8Encoding encoding = new UTF8Encoding();
			return Md5Sum(encoding.GetBytes(strToEncrypt));
		}

		public static string Md5SumWithReplacedEndLines(string strToEncrypt) {
			// Only one trailing newline is dropped, and the other newlines become spaces, so
			// "a\nb\n" is hashed as "a b". A '\r' is left as it is.
			if (strToEncrypt.Length > 0 && strToEncrypt[strToEncrypt.Length - 1] == '\n') {
				strToEncrypt = strToEncrypt.Substring(0, strToEncrypt.Length - 1);
			}

			strToEncrypt = strToEncrypt.Replace('\n', ' ');
			return Md5Sum(strToEncrypt);
		}

		//===================GUEST ACCOUNTS==============================

		public static string GenerateLogin() {
			return RandomString(10, true) + "@player.guest.example";
		}

		public static string GeneratePass() {
			return RandomString(9, false);
		}

		private static string RandomString(int size, bool lower) {
			// A GUID has 16 bytes, which Base64 turns into 24 characters ending in "==". Removing
			// '=', '+' and '/' leaves at most 22, so a larger size returns the shorter string.
			string text = System.Convert.ToBase64String(System.Guid.NewGuid().ToByteArray());
			text = text.Replace("=", string.Empty).Replace("+", string.Empty).Replace("/", string.Empty);

			if (size < text.Length) {
				text = text.Substring(0, size);
			}

			if (lower) {
				text = text.ToLower();
			}

			return text;
		}

		//===================TEXT==============================

		public static string ReadFileFromResources(string file) {
			// If no TextAsset exists at the path, asset is null and reading text throws.
			TextAsset asset = (TextAsset)Resources.Load(file, typeof(TextAsset));
			return asset.text;
		}

		public static string DecodeFromUtf8(string utf8String) {
			utf8String = HTMLToUtf(utf8String);

			StringBuilder builder = new StringBuilder(utf8String);
			Dictionary<int, char> keptCharacters = new Dictionary<int, char>();
			byte[] bytes = new byte[builder.ToString().Length];

			// First pass. Each character is treated as one byte: protected characters are saved,
			// characters from _handledNationalCharacters are replaced with ASCII, and anything
			// else above 255 becomes '?'.
			for (int i = 0; i < utf8String.Length; i++) {
				string current = utf8String[i].ToString();

				if (_handledNationalCharactersOriginal.Contains(current)) {
					keptCharacters.Add(i, builder[i]);
				}
				if (_handledNationalCharacters.Contains(current)) {
					builder[i] = _charsetConvert[utf8String[i]];
				}
				if (builder[i] > 255) {
					builder[i] = '?';
				}

				bytes[i] = (byte)builder[i];
			}

			// The bytes are decoded as UTF-8, so the result can be shorter than the input. An
			// invalid byte such as a lone 0xE9 becomes the replacement character U+FFFD.
			builder = new StringBuilder(Encoding.UTF8.GetString(bytes, 0, bytes.Length));

			// Second pass over the decoded text. It reads the original character at the same index
			// and applies the same replacements, so U+FFFD from a bad byte turns into '?'.
			for (int i = 0; i < builder.Length; i++) {
				string current = utf8String[i].ToString();

				if (_handledNationalCharactersOriginal.Contains(current) && !keptCharacters.ContainsKey(i)) {
					keptCharacters.Add(i, builder[i]);
				}
				if (_handledNationalCharacters.Contains(current)) {
					builder[i] = _charsetConvert[utf8String[i]];
				}
				if (builder[i] > 255) {
					builder[i] = '?';
				}
			}

			// Saved characters are written back at their original index when that index is still
			// in range. For example, "é" is saved at index 0, becomes byte 0xE9, then U+FFFD, then
			// '?', and is finally put back as "é".
			foreach (KeyValuePair<int, char> kept in keptCharacters) {
				if (kept.Key < builder.Length) {
					builder[kept.Key] = kept.Value;
				}
			}

			return builder.ToString();
		}

		public static string HTMLToUtf(string _toDecode) {
			string result = string.Empty;

			for (int i = 0; i < _toDecode.Length; i++) {
				// Only the exact eight-character form "&#x" plus four hex digits plus ";" is
				// decoded. For example, "&#x0107;" becomes 'ć', and DecodeFromUtf8 then maps it to
				// 'c'. Entities of any other length are copied through as they are.
				bool isHexEntity = _toDecode[i] == '&'
					&& i + 1 < _toDecode.Length && _toDecode[i + 1] == '#'
					&& i + 2 < _toDecode.Length && _toDecode[i + 2] == 'x'
					&& i + 7 < _toDecode.Length && _toDecode[i + 7] == ';';

				if (isHexEntity) {
					string hexCode = _toDecode.Substring(i + 3, 4);
					// Throws if the four characters are not hex digits.
					int codePoint = int.Parse(hexCode, NumberStyles.HexNumber);
					result += char.ConvertFromUtf32(codePoint);
					// Together with the loop's own increment, this skips all eight characters of
					// the entity.
					i += 7;
				} else {
					result += _toDecode[i];
				}
			}

			return result;
		}
	}
}

public class Controller : Singleton<Controller> {

	//===================PROPERTIES==============================
	public bool QualityHD { get; private set; }


	/// <summary>
	/// Guards SetupAssetsQuality so the quality and atlas swap are applied only once.
	/// </summary>
	private  bool qualitySetup = false;


	public bool ShouldOptimizePerformance;



	//===================VARIABLES==============================
    private List<UIAtlas> nguiAtlases = new List<UIAtlas>();
	private bool languagesLoaded = false;

	/// <summary>
	/// Set before any setup step runs, so a second Init call, or the call from Awake, returns at
	/// once.
	/// </summary>
	private bool initialized = false;

		
	//===================UNITY MESSAGES==============================

	protected Controller() {
        QualityHD = false;
    }
	
	private void Awake( )
	{	
		Init();
	}

	
	//===================PUBLIC METHODS==============================
	
	public void Init( )
	{
		if (initialized) {
			return;
		}
		
		initialized = true;

        // Runs first, ahead of quality, language and performance setup.
        Singleton<DebugConsole>.Instance.Init();

		//do not allow multitouch
		Input.multiTouchEnabled = false;

		SetupAssetsQuality();
		LoadLanguages();
        UpdateLanguage();

        ShouldOptimizePerformance = CheckIfShouldOptimizePerformance();
	}

	public void SetupAssetsQuality() {
		if (!qualitySetup) {
			// The screen height alone decides between the 2x and 1x asset sets, and it also
			// selects the tk2d platform on the next line.
			QualityHD = Screen.height > Globals.MAX_SCREEN_HEIGHT_FOR_SD_ASSETS;

			tk2dSystem.CurrentPlatform = QualityHD? "2x" : "1x";

			if (QualityHD) {
				// Only for HD: every reference atlas gets its replacement pointed at the prefab
				// with the same name plus "_HD". In SD the reference atlases are not touched.
				Object[] nguiAtlases = Resources.LoadAll("NGUIReferenceAtlases/References");
				foreach(Object onguiAtlas in nguiAtlases) {
					UIAtlas atlas = (onguiAtlas as GameObject).GetComponent<UIAtlas>();
					atlas.replacement = (Resources.Load("NGUIReferenceAtlases/" + onguiAtlas.name + (QualityHD? "_HD" : "_SD"), typeof(GameObject)) as GameObject).GetComponent<UIAtlas>(); 
					this.nguiAtlases.Add(atlas);
				}
			}

			qualitySetup = true;
		}
	}

    private bool CheckIfShouldOptimizePerformance()
    {
        bool result = false;

        if (Application.platform == RuntimePlatform.Android) {
            // True only on Android when the screen is under 810 pixels high. For example, 720
            // gives true and 1080 gives false. Every other platform gives false.
            result |= Screen.height < 810;
        }

        Helpers.DebugLog("CheckIfShouldOptimizePerformance - " + result.ToString());

        return result;
    }
	
	
	//===================PRIVATE METHODS==============================
	
	private void LoadLanguages()
	{
		if (!languagesLoaded) {
			// Nine slots in alphabetical order. If a file is missing, its slot is null, because
			// the as cast gives null instead of throwing.
			Localization.instance.languages = new TextAsset[9];

			Localization.instance.languages[0] = Resources.Load("Localization/Danish", typeof(TextAsset)) as TextAsset;
			Localization.instance.languages[1] = Resources.Load("Localization/English", typeof(TextAsset)) as TextAsset;
			Localization.instance.languages[2] = Resources.Load("Localization/French", typeof(TextAsset)) as TextAsset;
			Localization.instance.languages[3] = Resources.Load("Localization/German", typeof(TextAsset)) as TextAsset;
			Localization.instance.languages[4] = Resources.Load("Localization/Italian", typeof(TextAsset)) as TextAsset;
			Localization.instance.languages[5] = Resources.Load("Localization/Norwegian", typeof(TextAsset)) as TextAsset;
			Localization.instance.languages[6] = Resources.Load("Localization/Polish", typeof(TextAsset)) as TextAsset;
			Localization.instance.languages[7] = Resources.Load("Localization/Portuguese", typeof(TextAsset)) as TextAsset;
			Localization.instance.languages[8] = Resources.Load("Localization/Spanish", typeof(TextAsset)) as TextAsset;
			
			Localization.instance.startingLanguage = "English";

            UpdateLanguage();

			languagesLoaded = true;
		}
	}

    public void UpdateLanguage()
    {
        // Matches the uppercased enum name of the system language. For example,
        // SystemLanguage.Portuguese becomes "PORTUGUESE" and then "Portuguese". Any language not
        // listed, such as Russian, falls back to English.
        switch (Application.systemLanguage.ToString().ToUpper())
        {
            case "ENGLISH":
                Localization.instance.currentLanguage = "English";
                break;
            case "FRENCH":
                Localization.instance.currentLanguage = "French";
                break;
            case "DANISH":
                Localization.instance.currentLanguage = "Danish";
                break;
            case "GERMAN":
                Localization.instance.currentLanguage = "German";
                break;
            case "NORWEGIAN":
                Localization.instance.currentLanguage = "Norwegian";
                break;
            case "ITALIAN":
                Localization.instance.currentLanguage = "Italian";
                break;
            case "POLISH":
                Localization.instance.currentLanguage = "Polish";
                break;
            case "PORTUGUESE":
                Localization.instance.currentLanguage = "Portuguese";
                break;
            case "SPANISH":
                Localization.instance.currentLanguage = "Spanish";
                break;
            default:
                Localization.instance.currentLanguage = "English";
                break;
        }
    }
}
