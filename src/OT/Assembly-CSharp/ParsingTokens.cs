namespace MelteLor {
	// The dialogue text assets read by DialogBox:
	//   @English                     (a language section)
	//   0=Oliver                     (speaker 0's name in that language)
	//   0>Hello there|Happy          (speaker 0 says the text, portrait state Happy)
	//   1>We met before^MetTheKing   (only said if GameState has the key MetTheKing)
	//   # a comment, to the end of the line
	public static class ParsingTokens {
		public const char COMMENT_DELIMITER = '#';
		public const char LANGUAGE_DELIMITER = '@';
		public const char SPEAKER_TEXT_SEPARATOR = '>';
		public const char SPEAKER_NAME_SEPARATOR = '=';
		public const char SPEAKER_STATE_DELIMITER = '|';
		public const char SPEECH_CONDITION = '^';
		// zero width space: where a Japanese line (no spaces) may break; TextSize removes it
		public const char JAPANESE_POSSIBLE_LINE_BREAK = '\u200B';
	}
}
