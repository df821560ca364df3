global using DisplayNameValidator = PlayerDisplayName;
using System;
using System.Text;
using Logging;
using uLink;

/// <summary>
/// Holds a raw name and a lazily built normalised form used to compare names.
/// </summary>
public class PlayerDisplayName {
	public static readonly int MIN_LENGTH = 1;

	public static readonly int MAX_LENGTH = 20;

	// Allowed specials
	private static char[] ALLOWED = new char[] {
		' ', '\u00A0' /* NO-BREAK SPACE */, '_', '-', 'à', 'á', 'â', 'ä', 'ã', 'À', 'Á', 'Â', 'Ä', 'Ã', 'è', 'é', 'ê', 'ë', 'È', 'É', 'Ê', 'Ë', 'í', 'î', 'ï', 'Í', 'Î', 'Ï', 'ò', 'ó', 'ô', 'ö', 'õ', 'Ò', 'Ó', 'Ô', 'Ö', 'Õ', 'ù', 'ú', 'û', 'ü', 'Ù', 'Ú', 'Û', 'Ü', 'ç', 'Ç', 'ÿ', 'Ÿ', 'ñ', 'Ñ', 'ß'
	};

	// System reserved, allowed for compatibility but stripped
	private static char[] SYSTEM_RESERVED = new char[] {
		'[', ']', '#'
	};

	private string _displayNameNormalised;

	public string DisplayNamePlain {
		get;
		set;
	}

	/// <summary>
	/// Built once and cached; changing DisplayNamePlain afterwards does not refresh it.
	/// </summary>
	public string DisplayNameNormalised {
		get {
			if (_displayNameNormalised == null)
				_displayNameNormalised = ToNormalisedDisplayName(DisplayNamePlain);
			return _displayNameNormalised;
		}
	}

	public PlayerDisplayName(string displayName) {
		DisplayNamePlain = displayName;
	}

	// Checks against stored player names. Stored names may have been allowed under older systems
	private static bool IsValidChar(char c) {
		// Accepts the wider legacy set, accented letters and reserved brackets, so older stored
		// names still validate.
		if (Char.IsControl(c)) {
			return false;
		}
		if (IsASCIIAlphaNumeric(c)) {
			return true;
		}
		for (int i = 0; i < ALLOWED.Length; i++) {
			if (c == ALLOWED[i]) {
				return true;
			}
		}
		for (int i = 0; i < SYSTEM_RESERVED.Length; i++) {
			if (c == SYSTEM_RESERVED[i]) {
				return true;
			}
		}
		return false;
	}

	// Checks against new name submissions on ui-entry
	private static bool IsValidNewNameChar(char c) {
		if (Char.IsControl(c)) {
			return false;
		}
		if (IsASCIIAlphaNumeric(c)) {
			return true;
		}
		// New names allow only ASCII letters, digits and the four separator characters.
		if (c == '-' || (c == '\u00A0') || c == ' ' || c == '_') {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Folds case, accents and separators so names that look alike normalise to the same key, e.g.
	/// "Zoë-X" becomes "zoe_x".
	/// </summary>
	private static char ToBase(char c) {
		switch (c) {
			case '_':
			case ' ':
			case '-':
			case '\u00A0':
				return '_';
			case '[':
			case ']':
			case '#':
				return c;
		}
		if (c >= '0' && c <= '9') {
			return c;
		}

		if (c >= 'A' && c <= 'Z') {
			return Char.ToLower(c);
		}

		// a with grave accent, acute accent and circumflex
		if (c == 'À' || c == 'Á' || c == 'Â' || c == 'Ã' || c == 'Ä' || c == 'à' || c == 'á' || c == 'â' || c == 'ã' || c == 'ä') {
			return 'a';
		}

		// e with grave accent, acute accent and circumflex
		if (c == 'È' || c == 'É' || c == 'Ê' || c == 'Ë' || c == 'è' || c == 'é' || c == 'ê' || c == 'ë') {
			return 'e';
		}

		// i with acute accent, circumflex and diaeresis
		if (c == 'Í' || c == 'Î' || c == 'Ï' || c == 'í' || c == 'î' || c == 'ï') {
			return 'i';
		}

		// o with grave accent, acute accent and circumflex
		if (c == 'Ò' || c == 'Ó' || c == 'Ô' || c == 'Õ' || c == 'Ö' || c == 'ò' || c == 'ó' || c == 'ô' || c == 'õ' || c == 'ö') {
			return 'o';
		}

		// u with grave accent, acute accent and circumflex
		if (c == 'Ù' || c == 'Ú' || c == 'Û' || c == 'Ü' || c == 'ù' || c == 'ú' || c == 'û' || c == 'ü') {
			return 'u';
		}

		// c with cedilla
		if (c == 'Ç' || c == 'ç') {
			return 'c';
		}

		// y with diaeresis
		if (c == 'ÿ' || c == 'Ÿ') {
			return 'y';
		}

		// n with tilde
		if (c == 'Ñ' || c == 'ñ') {
			return 'n';
		}

		// German double s (beta)
		if (c == 'ß') {
			// Maps to 'b' by its look; "Straße" and "Strabe" normalise alike.
			return 'b';
		}

		return Char.ToLower(c);
	}

	// Respects the specific workings of .NET, where non-latin chars commonly found in other languages are allowed alphanumerical
	private static bool IsASCIIAlphaNumeric(char c) {
		// Char.IsLetterOrDigit would accept many non-Latin letters, so the ranges are checked by
		// hand.
		return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
	}

	private static bool IsSpace(char c) {
		return c == '_' || c == ' ' || c == '-' || (c == '\u00A0');
	}

	/// <summary>
	/// Checks the raw length first, then that the normalised form is non-empty and that no two
	/// separators appear in a row.
	/// </summary>
	public static bool IsValidNormalisedDisplayName(string name) {
		if (name == null) {
			return false;
		}

		int len = name.Length;
		if (len < MIN_LENGTH) {
			return false;
		}
		if (len > MAX_LENGTH) {
			return false;
		}

		string normalised = ToNormalisedDisplayName(name);
		if (normalised == null || normalised.Length < MIN_LENGTH) {
			return false;
		}

		if (IsSpace(normalised[0]) || IsSpace(normalised[normalised.Length - 1])) {
			return false;
		}

		int consecutiveSpaces = 0;

		// Counts runs on the raw name, so "a _b" fails even though both characters become '_'.
		for (int i = 0; i < name.Length; i++) {
			char c = name[i];

			if (IsSpace(c)) {
				consecutiveSpaces++;
			} else {
				consecutiveSpaces = 0;
			}

			if (consecutiveSpaces >= 2) {
				return false;
			}
		}

		// No name may end with spaces
		if (consecutiveSpaces > 0) {
			return false;
		}
		return true;
	}

	public static bool IsValidNewDisplayName(string name) {
		if (!IsValidNormalisedDisplayName(name)) {
			return false;
		}

		for (int i = 0; i < name.Length; i++) {
			if (!IsValidNewNameChar(name[i])) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns null for null, for separator-only names and for trimmed lengths outside 1 to 20; an
	/// empty string comes back as is.
	/// </summary>
	public static string ToNormalisedDisplayName(string name) {
		if (name == null) {
			return null;
		}

		if (name.Length == 0) {
			return name;
		}

		int start = 0;
		int end = name.Length;

		while (start < end) {
			if (IsSpace(name[start]))
				start++;
			else
				break;
		}

		while (end > start) {
			if (IsSpace(name[end - 1]))
				end--;
			else
				break;
		}
		int length = end - start;

		// The length limit applies after trimming but before invalid characters are dropped.
		if (length < MIN_LENGTH) {
			return null;
		}
		if (length > MAX_LENGTH) {
			return null;
		}

		StringBuilder sb = new StringBuilder(length);
		for (int i = start; i < end; i++) {
			char c = name[i];
			if (!IsValidChar(c)) {
				continue;
			}
			char baseChar = ToBase(c);
			// ToBase never returns '\0' for the characters that pass IsValidChar.
			if (baseChar == '\0') {
				continue;
			}
			sb.Append(baseChar);
		}

		// A name made only of rejected characters normalises to null.
		if (sb.Length == 0)
			return null;

		return sb.ToString();
	}

	public override string ToString() {
		return string.Format("[DisplayName: DisplayNamePlain={0}, DisplayNameNormalised={1}]", DisplayNamePlain, DisplayNameNormalised);
	}
}
