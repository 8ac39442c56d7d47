/*
 * Tests the HUD components by building the named children they look up, sending them the messages
 * the game sends, and checking bar scales, texts, colours and the finish messages that come back.
 * Each test starts with Game.Fresh. The KnightGUI and Bar helpers lay out the HUD objects, and
 * Heard on a shared root collects the finish messages in the order they arrive.
 */
using System.Collections.Generic;
using GUI;
using MelteLor;
using UnityEngine;
using Xunit;

// J27 HUD and screen effects: the knight's HUD, the boss and king-knight bars, fades, blinks, letterbox and stage name.
public class HudTests
{
	[Fact]
	public void J27_KnightGUIFillsBarsShowsMoneyLivesWeaponAndBlinksNegativeWP()
	{
		Game.Fresh();
		// Both bar sizes are 4, so a full HP bar has x scale 4, and the damage check scales from
		// that value.
		GameState.SetInt("HPBarSize", 4);
		GameState.SetInt("WPBarSize", 4);
		KnightGUI gui = null;
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			GameObject crossbuster = Stage.Weapons.allItems[0].gameObject;
			// A shot costs 150 WP, which is more than the knight holds, so one Shoot press drives
			// WP below zero (to -50 in the check below).
			crossbuster.GetComponent<GryphonKnight.Weapon>().WPConsume = 150;
			Stage.Sprite("Icon", crossbuster.transform);
			gui = KnightGUI(root);
		});
		Stage.Ready();
		Transform hud = gui.transform;
		Assert.Equal(4f, hud.Find("HPBar/Bar").localScale.x);
		// The portrait holds an instantiated copy of the weapon's Icon child, so Unity adds the
		// (Clone) suffix to its name.
		Assert.Equal("Icon(Clone)", hud.Find("WeaponPortrait").GetChild(0).name);
		Assert.True(hud.Find("LifeCount").gameObject.activeSelf);
		Assert.Equal("x" + GryphonKnight.GryphonKnight.STARTING_LIFES, hud.Find("LifeCount").GetComponent<TextMesh>().text);

		knight.TakeDamage();
		// The bar scale is bar size times HP out of 100. For example, HP 80 would give 4 * 80 /
		// 100 = 3.2. The comparison uses three decimals.
		Assert.Equal(4f * knight.HP / 100, hud.Find("HPBar/Bar").localScale.x, 3);
		// The second element of the OnKill arguments, 5, is the amount the Money text then shows.
		knight.BroadcastMessage("OnKill", new object[] { Vector3.zero, 5, true, false });
		Assert.Equal("5", hud.Find("Coin/Money").GetComponent<TextMesh>().text);

		Stage.Press("Shoot");
		Assert.Equal(-50, knight.WP);
		TextMesh wp = hud.Find("WPBar/Value").GetComponent<TextMesh>();
		// The value text shows the size of the debt, "50" rather than "-50", in the negative font
		// and outline colours. The bar clamps to zero width, and its material takes WPBlinkColor.
		Assert.Equal("50", wp.text);
		Assert.Equal(Color.red, wp.color);
		Assert.Equal(Color.red, wp.GetComponent<TextOutline>().outlineColor);
		Assert.Equal(0f, hud.Find("WPBar/Bar").localScale.x);
		Assert.Equal(Color.blue, hud.Find("WPBar/Bar").GetComponent<SpriteRenderer>().material.color);
	}

	[Fact]
	public void J27_BossAndKingKnightBarsFillAgainstTheirMaximum()
	{
		Game.Fresh();
		GameObject boss = null, king = null;
		Engine.Build(() => {
			Transform root = Game.Obj("Root", null).transform;
			boss = Game.Obj("BossGUI", root);
			Bar(boss.transform, "HPBar");
			Stage.Sprite("Face", Game.Obj("BossPortrait", boss.transform).transform);
			boss.AddComponent<BossGUI>();
			king = Game.Obj("KingKnightGUI", root);
			Bar(king.transform, "KnightsHP");
			Game.Obj("LevelValue", Game.Obj("Level", king.transform).transform, typeof(TextMesh));
			king.AddComponent<KingKnightGUI>();
		});
		Engine.Step(1);
		// The boss GUI stays at zero scale until BCShowBossGUI, and it returns to zero scale on
		// BCHideBossGUI.
		Assert.Equal(Vector3.zero, boss.transform.localScale);
		// 80 is the largest HP sent, and the later values are measured against it: 80 fills the
		// bar at 4, 20 gives 20 / 80 * 4 = 1, and 40 gives 2.
		boss.SendMessage("BCBossHPUpdate", 80);
		boss.SendMessage("BCShowBossGUI");
		Assert.Equal(4f, boss.transform.Find("HPBar/Bar").localScale.x);
		boss.SendMessage("BCBossHPUpdate", 20);
		Assert.Equal(1f, boss.transform.Find("HPBar/Bar").localScale.x);
		boss.SendMessage("BCBossHPUpdate", 40);
		Assert.Equal(2f, boss.transform.Find("HPBar/Bar").localScale.x);
		boss.SendMessage("BCHideBossGUI");
		Assert.Equal(Vector3.zero, boss.transform.localScale);

		// The bar is turned off first, so the check shows that the king-knight messages turn it
		// back on.
		king.transform.Find("KnightsHP").gameObject.SetActive(false);
		king.SendMessage("BCSetMaxPower", 200);
		// 50 out of a maximum power of 200, on a 4-unit bar, gives scale 1.
		king.SendMessage("BCUpdateKnightsHP", 50);
		king.SendMessage("BCUpdateNumKnights", 3);
		Assert.True(king.transform.Find("KnightsHP").gameObject.activeSelf);
		Assert.Equal(1f, king.transform.Find("KnightsHP/Bar").localScale.x);
		Assert.Equal("3", king.transform.Find("Level/LevelValue").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void J27_FadesBlinksLetterboxAndStageNameEndWithTheirFinishMessages()
	{
		Game.Fresh();
		GameObject root = null, black = null, blank = null, letterbox = null, stageName = null;
		Engine.Build(() => {
			root = Game.Obj("Root", null, typeof(Heard));
			black = Stage.Sprite("BlackScreen", root.transform);
			black.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
			black.AddComponent<BlackScreen>();
			blank = Stage.Sprite("BlankScreen", root.transform);
			blank.AddComponent<BlankScreen>();
			letterbox = Game.Obj("Letterbox", root.transform, typeof(Animator), typeof(Letterbox));
			stageName = Game.Obj("StageName", root.transform, typeof(Animator), typeof(StageName));
		});
		Engine.Step(1);
		List<string> heard = root.GetComponent<Heard>().messages;

		// After one second the alpha is about half and no finish message has arrived yet. By 1.6 s
		// the screen is fully black and OnBlackScreenFadeOutFinish has reached the root.
		root.BroadcastMessage("OnBlackScreenFadeOut", new object[] { 1f, 0.5f });
		Engine.StepSeconds(1f);
		Assert.InRange(black.GetComponent<SpriteRenderer>().color.a, 0.4f, 0.6f);
		Assert.Empty(heard);
		Engine.StepSeconds(0.6f);
		Assert.Equal(1f, black.GetComponent<SpriteRenderer>().color.a);
		root.BroadcastMessage("OnBlackScreenFadeIn", new object[] { 0.5f, 0f });
		Engine.StepSeconds(0.6f);
		Assert.Equal(0f, black.GetComponent<SpriteRenderer>().color.a);
		Assert.Equal(new[] { "OnBlackScreenFadeOutFinish", "OnBlackScreenFadeInFinish" }, heard);

		heard.Clear();
		// At 0.2 s the blank screen is at the last argument's alpha, 0.5. The three times add up
		// to 0.6 s, so by the 0.7 s check it is clear again and OnBlinkFinish has arrived.
		root.BroadcastMessage("OnBlink", new object[] { 0.2f, 0.1f, 0.3f, 0.5f });
		Engine.StepSeconds(0.2f);
		Assert.Equal(0.5f, blank.GetComponent<SpriteRenderer>().color.a);
		Assert.Empty(heard);
		Engine.StepSeconds(0.5f);
		Assert.Equal(0f, blank.GetComponent<SpriteRenderer>().color.a);
		Assert.Equal(new[] { "OnBlinkFinish" }, heard);

		heard.Clear();
		root.BroadcastMessage("OnLetterboxIn");
		Assert.True(letterbox.GetComponent<Animator>().GetBool("In"));
		// The test sends the animation-end messages itself, and each one makes the component send
		// its finish message.
		letterbox.SendMessage("OnLetterboxInAnimationEnd");
		root.BroadcastMessage("OnLetterboxOut");
		Assert.True(letterbox.GetComponent<Animator>().GetBool("Out"));
		letterbox.SendMessage("OnLetterboxOutAnimationEnd");
		// No stage-name fade-in was requested. The end message alone is enough to produce
		// OnStageNameFadeInFinish.
		stageName.SendMessage("OnStageNameFadeInAnimationEnd");
		root.BroadcastMessage("OnStageNameFadeOut");
		Assert.True(stageName.GetComponent<Animator>().GetBool("FadeOut"));
		stageName.SendMessage("OnStageNameFadeOutAnimationEnd");
		// Finish messages are recorded in the order the end messages were sent.
		Assert.Equal(new[] { "OnLetterboxInFinish", "OnLetterboxOutFinish", "OnStageNameFadeInFinish", "OnStageNameFadeOutFinish" }, heard);
	}

	// The knight's HUD under root: three bars (Bar, a one-unit Middle piece, Start and End points), the WP value,
	// lives, money and the weapon portrait; its inventory is the stage's weapons.
	private static KnightGUI KnightGUI(Transform root)
	{
		GameObject gui = Game.Obj("KnightGUI", root, typeof(Animator));
		// HP and WP each get a Middle piece under the bar; the Squire icon, separator and coin are
		// built so that lookups by name find them.
		foreach (string bar in new[] { "HPBar", "WPBar" })
		{
			Transform b = Bar(gui.transform, bar);
			Stage.Sprite("Piece", Game.Obj("Middle", b).transform);
		}
		Stage.Sprite("Bar", Game.Obj("SquirePowerBar", Game.Obj("SquireIcon", gui.transform).transform).transform);
		Game.Obj("Value", gui.transform.Find("WPBar"), typeof(TextMesh), typeof(TextOutline));
		Game.Obj("LifeCount", gui.transform, typeof(TextMesh));
		Game.Obj("Money", Game.Obj("Coin", gui.transform).transform, typeof(TextMesh));
		Game.Obj("WeaponPortrait", gui.transform);
		Game.Obj("LifeBarSeparator", gui.transform);
		KnightGUI k = gui.AddComponent<KnightGUI>();
		k.inventories = new List<Inventory> { Stage.Weapons };
		k.artifacts = Stage.Artifacts;
		// The test asserts these exact colours for negative WP: red text and outline, and a blue
		// bar during the blink.
		k.WPNegativeFontColor = Color.red;
		k.WPNegativeOutlineColor = Color.red;
		k.WPBlinkColor = Color.blue;
		k.WPBlinkRate = 0.5f;
		return k;
	}

	// A bar: its Bar sprite, a Start point at 0 and an End point 4 units along.
	private static Transform Bar(Transform parent, string name)
	{
		Transform bar = Game.Obj(name, parent).transform;
		Stage.Sprite("Bar", bar);
		Game.Obj("Point", Game.Obj("Start", bar).transform);
		// The trailing .parent moves End, not Point, 4 units along x. This matches the full-bar
		// scale of 4 that the tests expect.
		Game.Obj("Point", Game.Obj("End", bar).transform).transform.parent.localPosition = new Vector3(4, 0, 0);
		return bar;
	}
}

// Records the finish and cutscene messages that reach the object it is on.
public class Heard : MonoBehaviour
{
	/// <summary>
	/// Entries are appended as messages arrive, and the tests clear the list between sections.
	/// </summary>
	public List<string> messages = new List<string>();

	void OnBlackScreenFadeInFinish() { messages.Add("OnBlackScreenFadeInFinish"); }
	void OnBlackScreenFadeOutFinish() { messages.Add("OnBlackScreenFadeOutFinish"); }
	void OnBlinkFinish() { messages.Add("OnBlinkFinish"); }
	void OnLetterboxInFinish() { messages.Add("OnLetterboxInFinish"); }
	void OnLetterboxOutFinish() { messages.Add("OnLetterboxOutFinish"); }
	void OnStageNameFadeInFinish() { messages.Add("OnStageNameFadeInFinish"); }
	void OnStageNameFadeOutFinish() { messages.Add("OnStageNameFadeOutFinish"); }
	void OnCutsceneStart() { messages.Add("OnCutsceneStart"); }
	void OnCutsceneOver() { messages.Add("OnCutsceneOver"); }
	void OnSlideShowLastSlideFinish() { messages.Add("OnSlideShowLastSlideFinish"); }
	void OnSlideShowFinish() { messages.Add("OnSlideShowFinish"); }
	/// <summary>
	/// Records the name with the time in 60ths of a second, so a call at 0.5 s records "name@30".
	/// </summary>
	void Mark(string name) { messages.Add(name + "@" + Mathf.RoundToInt(Time.time * 60)); }
}
