/*
 * Drives the cutscene, dialogue and slideshow components through a simulated engine and checks
 * what they leave on animators, text meshes, game state and the Heard component's message list.
 * Each test starts from Game.Fresh and builds its objects inside a Stage.Build or Engine.Build
 * callback, so fields are set before anything wakes. It then advances time with Engine.Step
 * (frames) or Engine.StepSeconds and asserts in between. The Dialog and SlideShowPrefab helpers
 * assemble the child hierarchy the components look up by name, and Mark builds a cutscene action
 * that reports when it ran.
 */
using System.Collections.Generic;
using GUI;
using MelteLor;
using UnityEngine;
using Xunit;
using Action = MelteLor.CutsceneManager.Action;

// J28 cutscenes, dialogue and slideshows; then how DialogBox reads a dialogue line and how a cutscene schedules its actions.
public class CutsceneTests
{
	const string Audience = "# the king's audience\n@English\n0=Oliver\n1=King\n0>Hello there|Happy\n1>We met before|Angry^MetTheKing\n1>Farewell # he waves\n";

	/// <summary>
	/// Letterbox-in has neither trigger nor delay, so it runs before the dialog starts at 0.5 s.
	/// The knight's move waits for the 'Oliver' trigger, and letterbox-out waits for 'Dialog'.
	/// </summary>
	[Fact]
	public void J28_CutsceneRunsADialogueAndItsTimedTriggeredActionsWithArguments()
	{
		Game.Fresh();
		// The script is read under its '@English' section, which matches this language value.
		GameState.SetString("language", "English");
		DialogBox box = null;
		GameObject letterbox = null;
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			root.gameObject.AddComponent<Heard>();
			box = Dialog(root, Audience, 2, true);
			letterbox = Game.Obj("Letterbox", root, typeof(Animator), typeof(Letterbox));
			Stage.Root.GetComponent<CutsceneManager>().cutscenes.Add(new CutsceneManager.Cutscene { name = "Audience", actions = new List<Action> {
				new Action { actor = box.gameObject, method = "startDialog", trigger = "", delay = 0.5f },
				new Action { actor = Stage.Knight.gameObject, method = "moveToPosition", trigger = "Oliver", arguments = new List<Argument> {
					new Argument { type = Argument.ArgumentType.Vector3, vector3Value = new Vector3(-2, 2, 0) },
					new Argument { type = Argument.ArgumentType.Float, floatValue = 0.5f } } },
				new Action { actor = letterbox, method = "OnLetterboxIn", trigger = "" },
				new Action { actor = letterbox, method = "OnLetterboxOut", trigger = "Dialog" } } });
		});
		Stage.Ready();
		List<string> heard = Stage.Root.GetComponent<Heard>().messages;
		CutsceneManager manager = Stage.Root.GetComponent<CutsceneManager>();
		manager.startCutscene("Audience");
		// At 0.4 s the 0.5 s startDialog delay has not passed, so Oliver's text is still empty
		// while the undelayed letterbox action has already set In.
		Engine.StepSeconds(0.4f);
		Assert.True(letterbox.GetComponent<Animator>().GetBool("In"));
		Transform oliver = box.transform.Find("Speaker0"), king = box.transform.Find("Speaker1");
		Assert.Equal("", oliver.Find("Text").GetComponent<TextMesh>().text);

		Engine.StepSeconds(0.3f);
		// At 0.7 s, typing at 0.05 s per character has run for about 0.2 s, so only part of the
		// 11-character line shows; the 1..10 range leaves room for frame rounding.
		Assert.InRange(oliver.Find("Text").GetComponent<TextMesh>().text.Length, 1, 10);
		Engine.StepSeconds(1f);
		// One more second is well past the 11 × 0.05 = 0.55 s the whole line needs, so the full
		// text, the speaker title and the Happy portrait state are all in place.
		Assert.Equal("Hello there", oliver.Find("Text").GetComponent<TextMesh>().text);
		Assert.Equal("Oliver", oliver.Find("Title").GetComponent<TextMesh>().text);
		Assert.True(oliver.Find("Portrait").GetComponent<Animator>().GetBool("Happy"));
		// The 'Oliver'-triggered moveToPosition received a Vector3 and a float argument; only x
		// and y of the result are compared.
		Assert.Equal(new Vector2(-2, 2), (Vector2)knight.transform.position);

		// Advancing closes Oliver's container (Exit) and, since the conditioned line is skipped,
		// shows Farewell; the cutscene keeps playing while the dialogue is open.
		box.SendMessage("OnNextDialogLine");
		Engine.StepSeconds(1f);
		Assert.True(oliver.GetComponent<Animator>().GetBool("Exit"));
		Assert.Equal("Farewell", king.Find("Text").GetComponent<TextMesh>().text);
		// Angry belongs to the skipped line, so it is never set on the King's portrait.
		Assert.False(king.Find("Portrait").GetComponent<Animator>().GetBool("Angry"));
		Assert.True(manager.playing);

		// Advancing past the last line ends the dialogue: the King's container finishes, the
		// 'Dialog'-triggered letterbox-out runs and the cutscene stops playing.
		box.SendMessage("OnNextDialogLine");
		Engine.Step(3);
		Assert.True(king.GetComponent<Animator>().GetBool("Finish"));
		Assert.True(letterbox.GetComponent<Animator>().GetBool("Out"));
		Assert.False(manager.playing);
		// The comparison is exact, so the root's recorder must get only these two notices and in
		// this order.
		Assert.Equal(new[] { "OnCutsceneStart", "OnCutsceneOver" }, heard);
	}

	/// <summary>
	/// AnimatorEvents reports states being left. The exact-match assert means leaving
	/// StageNameFadeIn sends OnStageNameFadeInFinish and leaving StageNameFadeOut sends
	/// OnStageNameFadeOutFinish. Leaving Shown produces no recorded message.
	/// </summary>
	[Fact]
	public void J28_AnimatorEventsSendTheEndOfTheStateLeft()
	{
		Game.Fresh();
		GameObject root = null, stageName = null;
		Engine.Build(() => {
			root = Game.Obj("Root", null, typeof(Heard));
			stageName = Game.Obj("StageName", root.transform, typeof(Animator), typeof(StageName), typeof(AnimatorEvents));
		});
		Engine.Step(1);
		Animator animator = stageName.GetComponent<Animator>();
		animator.Play("StageNameFadeIn", 0);
		Engine.Step(1);
		// Only entering the first fade has happened, so nothing has been sent yet.
		Assert.Empty(root.GetComponent<Heard>().messages);
		animator.Play("Shown", 0);
		Engine.Step(1);
		animator.Play("StageNameFadeOut", 0);
		Engine.Step(1);
		animator.Play("Hidden", 0);
		Engine.Step(1);
		Assert.Equal(new[] { "OnStageNameFadeInFinish", "OnStageNameFadeOutFinish" }, root.GetComponent<Heard>().messages);
	}

	[Fact]
	public void J28_SlideShowStartsAtTheCameraTypesItsTextsAddsItsIdAndEndsWhenSkipped()
	{
		Game.Fresh();
		Stage.Build(root => {
			root.gameObject.AddComponent<Heard>();
			GameObject starter = Game.Obj("SlideshowStarter", root, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(SlideshowStarter));
			starter.GetComponent<SlideshowStarter>().slideShow = SlideShowPrefab();
		});
		// Two frames let the starter, with its collider and rigidbody, instantiate the prefab
		// under the stage root, which is why it is found as SlideShow(Clone).
		Engine.Step(2);
		SlideShow show = Stage.Root.transform.Find("SlideShow(Clone)").GetComponent<SlideShow>();
		Transform texts = show.transform.Find("Text"), slides = show.transform.Find("Slide");
		// The show's id is added to the Compendium string array as soon as it starts.
		Assert.Contains("IntroSlides", GameState.GetStringArray("Compendium"));
		// One text object is made per duration entry across all scenes (2 + 1 = 3) and one slide
		// per scene (2).
		Assert.Equal(3, texts.childCount);
		Assert.Equal(2, slides.childCount);

		Engine.StepSeconds(1.5f);
		Assert.True(slides.Find("0").GetComponent<Animator>().GetBool("Enter"));
		Assert.True(texts.Find("0").GetComponent<Animator>().GetBool("Enter"));
		Engine.StepSeconds(0.1f);
		// The first OnNextDialogLine completes the typing at once, showing the template's 'Long
		// ago'. The second moves on to text 1 and clears Enter on text 0.
		show.SendMessage("OnNextDialogLine");
		Engine.Step(2);
		Assert.Equal("Long ago", texts.Find("0").GetComponent<TextMesh>().text);
		show.SendMessage("OnNextDialogLine");
		Engine.Step(2);
		Assert.True(texts.Find("1").GetComponent<Animator>().GetBool("Enter"));
		Assert.False(texts.Find("0").GetComponent<Animator>().GetBool("Enter"));

		// Cancelling opens a SkipMenu clone under the stage root, and confirming it skips to the
		// end. The last-slide notice comes first, then the End animation after 1.6 s, then
		// OnSlideShowFinish once OnEndAnimationEnd is sent.
		show.SendMessage("OnCancel");
		Stage.Root.transform.Find("SkipMenu(Clone)").SendMessage("MenuYes");
		Engine.Step(2);
		Assert.Equal(new[] { "OnSlideShowLastSlideFinish" }, Stage.Root.GetComponent<Heard>().messages);
		Engine.StepSeconds(1.6f);
		Assert.True(show.GetComponent<Animator>().GetBool("End"));
		show.SendMessage("OnEndAnimationEnd");
		Engine.Step(1);
		Assert.Equal(new[] { "OnSlideShowLastSlideFinish", "OnSlideShowFinish" }, Stage.Root.GetComponent<Heard>().messages);
		// Unity's overloaded equality makes a destroyed object compare equal to null, so this
		// checks the show removed itself.
		Assert.True(show == null);
	}

	/// <summary>
	/// Each row gives a line for speaker 0, whether MetTheKing is set, and the expected text and
	/// portrait state. A trailing '# ...' is dropped and '|state' sets that portrait parameter. A
	/// '^MetTheKing' line whose condition is unmet shows nothing, leaving the title empty and the
	/// speaker finished.
	/// </summary>
	[Theory]
	[InlineData("0>Hello there", false, "Hello there", null)]
	[InlineData("0>Hello there|Happy", false, "Hello there", "Happy")]
	[InlineData("0>Hello there # a greeting", false, "Hello there", null)]
	[InlineData("0>We met before^MetTheKing", true, "We met before", null)]
	[InlineData("0>We met before|Angry^MetTheKing", true, "We met before", "Angry")]
	[InlineData("0>We met before|Angry^MetTheKing", false, "", null)]
	public void DialogueLineGivesItsSpeakerTextStateAndCondition(string line, bool conditionMet, string text, string state)
	{
		Game.Fresh();
		GameState.SetString("language", "English");
		if (conditionMet) GameState.SetBool("MetTheKing", true);
		DialogBox box = null;
		Engine.Build(() => {
			// The root carries a CutsceneManager with an empty cutscene list plus SFXManager
			// objects; with typing off, the text appears in full as soon as startDialog runs.
			Transform root = Game.Obj("Root", null, typeof(CutsceneManager), typeof(SFXManager)).transform;
			root.GetComponent<CutsceneManager>().cutscenes = new List<CutsceneManager.Cutscene>();
			Game.Obj("GlobalSFX", root, typeof(SFXManager));
			box = Dialog(root, "@English\n0=Oliver\n" + line, 1, false);
		});
		Engine.Step(1);
		box.startDialog();
		Transform speaker = box.transform.Find("Speaker0");
		Assert.Equal(text, speaker.Find("Text").GetComponent<TextMesh>().text);
		Assert.Equal(text == "" ? "" : "Oliver", speaker.Find("Title").GetComponent<TextMesh>().text);
		// The portrait Animator's parameter keys must be exactly the one state named by the line,
		// or none at all.
		Assert.Equal(state == null ? new string[0] : new[] { state }, new List<string>(speaker.Find("Portrait").GetComponent<Animator>().parameters.Keys).ToArray());
		Assert.Equal(text == "", speaker.GetComponent<Animator>().GetBool("Finish"));
	}

	/// <summary>
	/// Untriggered actions count their delay from startCutscene and 'Go' actions count from
	/// activateTrigger. Each group runs in delay order rather than list order. The cutscene stays
	/// playing until every action has run, and the second loop pass checks that a restart schedules
	/// everything again.
	/// </summary>
	[Fact]
	public void CutsceneRunsActionsByDelayFromTheirTriggerAndPlaysAgainWhenRestarted()
	{
		Game.Fresh();
		CutsceneManager manager = null;
		Engine.Build(() => {
			GameObject root = Game.Obj("Root", null, typeof(CutsceneManager), typeof(Heard));
			manager = root.GetComponent<CutsceneManager>();
			manager.cutscenes = new List<CutsceneManager.Cutscene> { new CutsceneManager.Cutscene { name = "Scene", actions = new List<Action> {
				Mark(root, "late", "", 0.5f), Mark(root, "early", "", 0.2f), Mark(root, "after", "Go", 0.25f), Mark(root, "first", "Go", 0f) } } };
		});
		Engine.Step(1);
		List<string> heard = manager.GetComponent<Heard>().messages;
		for (int run = 0; run < 2; run++)
		{
			heard.Clear();
			// t is the current frame count at 60 frames per second. The numbers after '@' in the
			// expected list are frame counts offset from it: early (0.2 s) before late (0.5 s),
			// then first (0 s) and after (0.25 s) once the trigger fires about one second in.
			int t = Mathf.RoundToInt(Time.time * 60);
			manager.startCutscene("Scene");
			Engine.StepSeconds(1f);
			Assert.True(manager.playing);
			manager.activateTrigger("Go");
			Engine.StepSeconds(1f);
			Assert.False(manager.playing);
			Assert.Equal(new[] { "OnCutsceneStart", "early@" + (t + 14), "late@" + (t + 31), "first@" + (t + 61), "after@" + (t + 77), "OnCutsceneOver" }, heard);
		}
	}

	// An action calling Mark(name) on the recorder when due.
	private static Action Mark(GameObject actor, string name, string trigger, float delay)
	{
		// An empty trigger makes the delay count from the cutscene's start; the single String
		// argument is what the actor's Mark method receives.
		return new Action { actor = actor, method = "Mark", trigger = trigger, delay = delay, arguments = new List<Argument> { new Argument { type = Argument.ArgumentType.String, stringValue = name } } };
	}

	// A dialog box named Dialog under root, reading text, with a container per speaker (Portrait, Text, Title, DialogCursor);
	// with typing, an AnimatedText types each speaker's text.
	private static DialogBox Dialog(Transform root, string text, int speakers, bool typing)
	{
		GameObject go = Game.Obj("Dialog", root);
		DialogBox box = go.AddComponent<DialogBox>();
		// The asset is named Dialog, the same name the first test's letterbox-out action waits on
		// as its trigger.
		box.asset = new TextAsset(text) { name = "Dialog" };
		box.cutsceneManager = root.GetComponent<CutsceneManager>();
		box.speakers = new DialogBox.Speaker[speakers];
		// An AnimatedText is added only when typing; the containers below are built either way but
		// handed over only in that case.
		if (typing) box.textAnimator = go.AddComponent<AnimatedText>();
		List<AnimatedText.AnimationContainer> containers = new List<AnimatedText.AnimationContainer>();
		for (int i = 0; i < speakers; i++)
		{
			GameObject container = Game.Obj("Speaker" + i, go.transform, typeof(Animator));
			Game.Obj("Portrait", container.transform, typeof(Animator));
			GameObject textBox = Game.Obj("Text", container.transform, typeof(TextMesh));
			Game.Obj("Title", container.transform, typeof(TextMesh));
			Game.Obj("DialogCursor", container.transform, typeof(Animator));
			box.speakers[i] = new DialogBox.Speaker { container = container };
			// At 0.05 s per character, an 11-character line takes 0.55 s, which the first test's
			// timings rely on.
			containers.Add(new AnimatedText.AnimationContainer { textContainer = textBox.GetComponent<TextMesh>(), timeBetweenCharacters = 0.05f, maxWidth = 10 });
		}
		if (typing) box.textAnimator.animationsContainers = containers;
		return box;
	}

	// A slideshow prefab: two slides (two texts, then one) typed from a text template, a skip menu, and its bestiary id.
	private static GameObject SlideShowPrefab()
	{
		GameObject show = Game.Obj("SlideShow", null, typeof(Animator));
		// Text and Slide start empty; the show fills them at run time, as the childCount checks
		// show.
		foreach (string child in new[] { "Text", "Slide" }) Game.Obj(child, show.transform);
		Game.Obj("DialogCursor", show.transform, typeof(Animator));
		GameObject text = Game.Obj("SlideText", null, typeof(TextMesh), typeof(Animator), typeof(AnimatedText), typeof(SlideTextTemplate));
		text.GetComponent<TextMesh>().text = "Long ago";
		text.GetComponent<AnimatedText>().animationsContainers = new List<AnimatedText.AnimationContainer> {
			new AnimatedText.AnimationContainer { textContainer = text.GetComponent<TextMesh>(), timeBetweenCharacters = 0.05f, maxWidth = 10 } };
		SlideShow s = show.AddComponent<SlideShow>();
		s.id = "IntroSlides";
		// Stage.Prefab turns the built object into a template; the template already holds 'Long
		// ago', which is the text the typed slide texts end on.
		s.textTemplate = Stage.Prefab(text);
		s.skipMenu = Stage.Prefab(Game.Obj("SkipMenu", null, typeof(ConfirmMenu)));
		s.scenes = new List<SlideShow.Scene> {
			new SlideShow.Scene { sprite = Stage.Prefab(Stage.Sprite("Slide", null)), durationOfTexts = new List<float> { 1, 1 } },
			new SlideShow.Scene { sprite = Stage.Prefab(Stage.Sprite("Slide", null)), durationOfTexts = new List<float> { 1 } } };
		// Each slide sprite gets an Animator so the test can read its Enter flag.
		s.scenes[0].sprite.AddComponent<Animator>();
		s.scenes[1].sprite.AddComponent<Animator>();
		return Stage.Prefab(show);
	}
}
