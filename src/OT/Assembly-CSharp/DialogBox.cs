/*
 * Builds a localized, multi-speaker dialog sequence from a text asset and plays it one line at a
 * time. On wake it parses the asset into per-language speech lists, links each speaker to its
 * child portrait, text and title objects, and picks the stored language. Each advance call first
 * finishes any running text animation, then skips lines whose condition key is absent, then prints
 * the next line. When the list runs out, every speaker container gets the finish trigger and the
 * cutscene manager is triggered with this object's name. The speech list and the current speech
 * are shared by all of these steps.
 */
using System;
using System.Collections.Generic;
using MelteLor;
using UnityEngine;

namespace MelteLor {
	public class DialogBox : MonoBehaviour{

		[Serializable]
		public class Speaker{
			public string name;
			public GameObject container;
			[HideInInspector] public TextMesh textBox;
			public Color textColor;
			public Font font;
			[HideInInspector] public TextMesh titleBox;
			public Color titleColor;
			public Font titleFont;
			[HideInInspector] public GameObject portrait;

			private Dictionary<string, string> names = new Dictionary<string, string>();

			/// <summary>
			/// Dictionary.Add throws on a repeated language, which the parser turns into a parse
			/// error for that line.
			/// </summary>
			public void addName(string language, string name){
				names.Add (language, name);
			}

			/// <summary>
			/// Throws KeyNotFoundException when no name was parsed for the language.
			/// </summary>
			public string getName(string language){
				return (string)names [language];
			}
		}

		public static readonly string PORTRAIT_OBJECT = "Portrait";
		public static readonly string TEXT_OBJECT = "Text";
		public static readonly string TITLE_OBJECT = "Title";

		public static readonly string EXIT_CONTAINER_ANIMATION = "Exit";
		public static readonly string ENTER_CONTAINER_ANIMATION = "Enter";
		public static readonly string FINISH_CONTAINER_ANIMATION = "Finish";
		public static readonly string DIALOG_CURSOR = "DialogCursor";

		public const string LANGUAGE_PREF_IDENTIFIER = "language";
		public const string TEXT_SOUND_NAME = "Text_Loop";

		/// <summary>
		/// Maps a language label from a header line to that language's speeches in file order.
		/// </summary>
		private Dictionary<string, List<Speech>> languages = new Dictionary<string, List<Speech>>();

		public TextAsset asset;
		public CutsceneManager cutsceneManager;
		public AnimatedText textAnimator;

		public Speaker[] speakers;

		private  List<Speech> dialog;
		/// <summary>
		/// Index of the next speech to show, not the one on screen.
		/// </summary>
		private int speechIndex;
		private bool isFinished;
		private bool isActive;

		private Speech currentSpeech;

		private SFXManager sfxManager;


		/// <summary>
		/// Parsing must come first so that localizing has lists and names to read; a missing
		/// language or speaker name throws here.
		/// </summary>
		private void Awake(){
			parseText ();
			buildSpeakers ();
			OnLocalizeGame (GameState.GetString (LANGUAGE_PREF_IDENTIFIER));
		}

		private void Start(){
			// Start runs after every Awake, so the cutscene manager's child should exist by then.
			sfxManager = cutsceneManager.transform.Find ("GlobalSFX").gameObject.GetComponent<SFXManager> ();
		}

		public void startDialog(){
			isActive = true;
			OnNextDialogLine ();
		}

		public void Update(){
			// The cursor is hidden while the current line is still typing and shown once it is
			// done.
			if (textAnimator != null && currentSpeech != null && textAnimator.isAnimating (currentSpeech.speaker.textBox)) {
				currentSpeech.speaker.container.transform.Find (DIALOG_CURSOR).GetComponent<Animator> ().SetBool("Active", false);
			} else if (textAnimator != null && currentSpeech != null) {
				currentSpeech.speaker.container.transform.Find (DIALOG_CURSOR).GetComponent<Animator> ().SetBool("Active", true);
			}
		}

		private void OnDown(){
			OnNextDialogLine ();
		}

		public void OnNextDialogLine(){
			if (speechIndex >= dialog.Count) {
				isFinished = true;
			}
			// A press during typing only completes the current line; the next press advances.
			if (textAnimator != null && currentSpeech != null && textAnimator.isAnimating (currentSpeech.speaker.textBox)) {
				OnSkipSpeech ();
				return;
			}
			if(isActive && !isFinished){
				// This compares against the previous speaker before printing, so the old container
				// exits when the voice changes.
				if (currentSpeech != null && currentSpeech.speaker != dialog [speechIndex].speaker) {
					currentSpeech.speaker.container.GetComponent<Animator> ().SetTrigger(EXIT_CONTAINER_ANIMATION);
				}
				// A line with a condition is shown only when GameState has that key; otherwise it
				// is skipped without printing.
				if(dialog[speechIndex].condition != null && !GameState.HasKey(dialog[speechIndex].condition)){
					speechIndex++;
					OnNextDialogLine();
					return;
				}
				printSpeech(dialog[speechIndex]);
				speechIndex++;
			}else if(isFinished && isActive){
				isActive = false;
				foreach(Speaker speaker in speakers){
					speaker.container.GetComponent<Animator>().SetTrigger(FINISH_CONTAINER_ANIMATION);
				}
				if(cutsceneManager != null){
					cutsceneManager.activateTrigger(gameObject.name);
				}
			}
		}

		public void OnSkipSpeech(){
			if (currentSpeech != null) {
				if(textAnimator != null){
					textAnimator.skipAnimation (currentSpeech.speaker.textBox);
				}
			}
		}

		public void OnSkipDialog(){
			if(!isFinished && isActive){
				isFinished = true;
				isActive = false;
				if(cutsceneManager != null){
					cutsceneManager.activateTrigger(gameObject.name);
				}
				// Destroying the object ends the dialog at once, without the finish animations.
				Destroy(gameObject);
			}
		}

		public void OnLocalizeGame(string language){
			// Returns when the asset yielded no language sections.
			if (languages.Count == 0) {
				return;
			}
			if (!languages.ContainsKey (language)) {
				throw new Exception("Language " + language + " not found in " + asset.name);
			}
			dialog = languages [language];
			foreach(Speaker speaker in speakers){
				// Replaces the serialized name, which printSpeech later uses both as the title and
				// as a cutscene trigger name.
				speaker.name = speaker.getName(language);
			}
		}

		private void buildSpeakers(){
			foreach(Speaker speaker in speakers){
				speaker.portrait = speaker.container.transform.Find (PORTRAIT_OBJECT).gameObject;
				speaker.textBox = speaker.container.transform.Find(TEXT_OBJECT).GetComponent<TextMesh>();
				speaker.titleBox = speaker.container.transform.Find (TITLE_OBJECT).GetComponent<TextMesh>();
			}
		}

		private void printSpeech(Speech speech){
			speech.speaker.textBox.text = speech.text.Trim();
			// textColor is a field of the Speaker class, so forcing alpha to 1 also changes the
			// stored colour.
			speech.speaker.textColor.a = 1;
			speech.speaker.textBox.color = speech.speaker.textColor;
			if(speech.speaker.font != null){
				speech.speaker.textBox.font = speech.speaker.font;
			}
			speech.speaker.titleBox.text = speech.speaker.name.Trim();
			speech.speaker.titleColor.a = 1;
			speech.speaker.titleBox.color = speech.speaker.titleColor;
			if(speech.speaker.titleFont != null){
				speech.speaker.titleBox.font = speech.speaker.titleFont;
			}
			if(speech.speaker.portrait != null && speech.state != null){
				speech.speaker.portrait.GetComponent<Animator> ().SetTrigger(speech.state.Trim());
			}

			// The enter animation and the speaker-named cutscene trigger fire only on the first
			// line or when the speaker changes.
			if(currentSpeech == null || speech.speaker != currentSpeech.speaker){
				speech.speaker.container.GetComponent<Animator>().SetTrigger(ENTER_CONTAINER_ANIMATION);
				if(cutsceneManager != null){
					cutsceneManager.activateTrigger(speech.speaker.name);
				}
			}

			if (textAnimator != null) {
				textAnimator.OnStartTextAnimation (speech.speaker.textBox, sfxManager, DialogBox.TEXT_SOUND_NAME);
			}

			// This is set last so that the speaker comparison above still sees the previous
			// speech.
			currentSpeech = speech;
		}

		private void parseText(){
			// The split runs on each character of the newline string, so a two-character newline
			// leaves empty entries, which are skipped as blank lines.
			List<string> lines = new List<string>(asset.text.Split(Environment.NewLine.ToCharArray()));
			string currentLanguage = "";
			foreach(string l in lines){
				// Anything after the comment delimiter is dropped before the line is classified.
				string line = l.Contains(ParsingTokens.COMMENT_DELIMITER.ToString()) ? l.Substring(0,l.IndexOf(ParsingTokens.COMMENT_DELIMITER)).Trim() : l.Trim();
				try{
					if(line.StartsWith(ParsingTokens.LANGUAGE_DELIMITER.ToString())){
						currentLanguage = line.Substring(line.IndexOf(ParsingTokens.LANGUAGE_DELIMITER) + 1);
						// A repeated language header throws from Add, and a speech line before any
						// header fails on the empty-string key; both become parse errors.
						languages.Add(currentLanguage, new List<Speech>());
					}else if(isASpeachLine(line)){
						// The number before the separator indexes the speakers array, so an index
						// out of range is also reported as a parse error.
						int speakerIndex = Convert.ToInt32(line.Substring(0, line.IndexOf(ParsingTokens.SPEAKER_TEXT_SEPARATOR)));
						languages[currentLanguage].Add(new Speech(getSpeakerText(line), getSpeakerState(line), getSpeechCondition(line), speakers[speakerIndex]));
					}else if(line.Contains(ParsingTokens.SPEAKER_NAME_SEPARATOR)){
						int speakerIndex = Convert.ToInt32(line.Substring(0, line.IndexOf(ParsingTokens.SPEAKER_NAME_SEPARATOR)));
						string speakerName = line.Substring(line.IndexOf(ParsingTokens.SPEAKER_NAME_SEPARATOR)+1);
						speakers[speakerIndex].addName(currentLanguage, speakerName);
					}else if(line.Length > 0){
						throw new Exception("Invalid Line");
					}

				}catch(Exception){
					// Every failure is rethrown with a one-based line number and the asset name,
					// and the inner exception is discarded.
					throw new Exception("Parse error on line " + (lines.IndexOf(l)+1) + " of the file " + asset.name);
				}
				
			}
		}

		private bool isASpeachLine(string line){
			// The line counts as speech when the text separator comes before any name separator.
			// This lets speech text contain the name separator, and lets a name contain the text
			// separator.
			return line.Length > 0 && line.Contains (ParsingTokens.SPEAKER_TEXT_SEPARATOR) && (!line.Contains (ParsingTokens.SPEAKER_NAME_SEPARATOR) || line.IndexOf (ParsingTokens.SPEAKER_TEXT_SEPARATOR) < line.IndexOf (ParsingTokens.SPEAKER_NAME_SEPARATOR));
		}

		private string getSpeakerText(string text){
			if(text.Contains(ParsingTokens.SPEAKER_STATE_DELIMITER)){
				return text.Substring(text.IndexOf(ParsingTokens.SPEAKER_TEXT_SEPARATOR)+1,text.LastIndexOf(ParsingTokens.SPEAKER_STATE_DELIMITER) - 2).Trim();
			}
			if(text.Contains(ParsingTokens.SPEECH_CONDITION)){
				return text.Substring(text.IndexOf(ParsingTokens.SPEAKER_TEXT_SEPARATOR)+1,text.LastIndexOf(ParsingTokens.SPEECH_CONDITION) - 2).Trim();
			}
			return text.Substring(text.IndexOf(ParsingTokens.SPEAKER_TEXT_SEPARATOR)+1).Trim();
		}

		private string getSpeakerState(string text){
			// When both markers are present, the state is the span between the state delimiter and
			// the last condition token.
			if(text.Contains(ParsingTokens.SPEAKER_STATE_DELIMITER) && text.Contains(ParsingTokens.SPEECH_CONDITION)){
				return text.Substring(text.IndexOf(ParsingTokens.SPEAKER_STATE_DELIMITER)+1,text.LastIndexOf(ParsingTokens.SPEECH_CONDITION) - text.IndexOf(ParsingTokens.SPEAKER_STATE_DELIMITER) - 1).Trim();
			}
			if(text.Contains(ParsingTokens.SPEAKER_STATE_DELIMITER)){
				return text.Substring(text.IndexOf(ParsingTokens.SPEAKER_STATE_DELIMITER)+1).Trim();
			}
			return null;
		}

		private string getSpeechCondition(string text){
			if(text.Contains(ParsingTokens.SPEECH_CONDITION)){
				// The condition is everything after the first condition token.
				return text.Substring(text.IndexOf(ParsingTokens.SPEECH_CONDITION)+1).Trim();
			}
			return null;
		}

		/// <summary>
		/// A null state leaves the portrait untouched, and a null condition means the line always
		/// plays.
		/// </summary>
		private class Speech{

			public Speech(string text, string state, string condition, Speaker speaker){
				this.text = text;
				this.state = state;
				this.condition = condition;
				this.speaker = speaker;
			}

			public string text;
			public string state;
			public Speaker speaker;

			public string condition;
		}
		
	}
}
