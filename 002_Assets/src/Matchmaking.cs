/*
 * Packs 8-bit values into an int at the bit offset that each MatchmakingProgressField value gives;
 * SetProgress does not mask its input, so values must stay within 0..255.
 */
using Logging;

using uLink;

public static class Matchmaking {
	public static int GetProgress(int progress, MatchmakingProgressField field) {
		return (progress >> (int)field) & 255;
	}

	public static int SetProgress(ref int progress, MatchmakingProgressField field, int value) {
		int shift = (int)field;
		progress &= ~(255 << (shift & 31));
		progress |= value << (shift & 31);
		return progress;
	}
}
