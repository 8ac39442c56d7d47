/*
 * Drives one built stage at a time through the shared Stage, Engine, Game and GameState helpers.
 * Each test calls Game.Fresh, seeds GameState keys, builds the stage with an optional setup
 * callback, and calls Stage.Ready. It then feeds input through ReInput, Stage.Press or sent
 * messages, steps the engine by frames or seconds, and asserts on the knight, stage objects and
 * GameState. The private helpers at the end assemble the squire stage, kill broadcasts, pickups, a
 * poison cloud, the coop avatar prefab, item displayers, the weapon wheel and the inventory menu.
 * Those helpers write into the same static stage, so each stage is built only after Game.Fresh.
 */
using System;
using System.Collections.Generic;
using MelteLor;
using Rewired;
using UnityEngine;
using Xunit;

// J18-J26: the knight in a stage (moves, shots, hits, kills, pickups, weapon wheel, squires, artifacts, conditions, coop, items found),
// then the rules they rest on (damage and death penalty per difficulty, combo payout, WP regeneration, squire levels, artifact tables).
public class KnightTests
{
	/// <summary>
	/// Owns weapons 0 and 1 and equips 1, so the Lance added in the callback as index 1 is the
	/// weapon in hand, while index 0 stays available for the crossbuster quick-fire further down.
	/// </summary>
	[Fact]
	public void J18_KnightMovesTurnsShootsChargesAndQuickFires()
	{
		Game.Fresh();
		GameState.SetIntArray("Weapon", new int[] { 0, 1 });
		GameState.SetInt("equipedWeapon", 1);
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			Stage.Weapons.allItems.Add(Stage.Weapon("Lance", 1, 10).GetComponent<Item>());
			// The callback runs while the stage is built, so the Lance is already in Stage.Weapons
			// when Stage.Ready runs.
			Stage.Camera.speed = 1;
		});
		Stage.Ready();
		Stage.Root.BroadcastMessage("OnBCLeftNode", Vector2.right);
		float x = knight.transform.position.x;
		// Holds right for 60 frames and releases it. The extra frame after release lets the
		// movement settle before the distance is read, and the 3.6 to 3.85 range leaves room for
		// frame timing.
		ReInput.SetAxis("Right", 1);
		Engine.Step(60);
		ReInput.SetAxis("Right", 0);
		Engine.Step(1);
		Assert.InRange(knight.transform.position.x - x, 3.6f, 3.85f);

		// A single tap is expected to take WP from the 100 it starts at to 90. The projectile
		// clone only exists one frame after ShotClip.
		Stage.Press("Shoot");
		Assert.Equal(90, knight.WP);
		Stage.ShotClip();
		Engine.Step(1);
		Assert.NotNull(Stage.Root.transform.Find("LanceProjectile(Clone)"));
		// Firing the Lance is expected to put AC_GAME_WITHOUT_UPGRADES on the lost-achievements
		// list in GameState.
		Assert.Contains(AchievementConstants.AC_GAME_WITHOUT_UPGRADES, GameState.GetStringArray(Achievement.LOST_ACHIEVEMENT_LIST));

		// Holds Shoot for 71 frames in all, long enough to charge. The projectile only appears one
		// frame after the release and a second ShotClip, and it is the charged clone this time.
		ReInput.SetButton("Shoot", true);
		Engine.Step(1);
		Stage.ShotClip();
		Engine.Step(70);
		ReInput.SetButton("Shoot", false);
		Engine.Step(1);
		Stage.ShotClip();
		Engine.Step(1);
		Assert.NotNull(Stage.Root.transform.Find("LanceChargedProjectile(Clone)"));
		// Two seconds of regeneration are expected to add 9 or 10 WP, the 5 per second pinned by
		// WPRegainsFivePerSecondAndSlowerBelowZero with one point of rounding allowed.
		int wp = knight.WP;
		Engine.StepSeconds(2);
		Assert.InRange(knight.WP - wp, 9, 10);

		// ShootCrossbuster switches to weapon 0 only for that shot. The next plain Shoot puts
		// weapon 1 back in hand, as the index check afterwards shows.
		Stage.Press("ShootCrossbuster");
		Assert.Equal(0, knight.weaponInUse.GetComponent<Item>().index);
		Stage.ShotClip();
		Stage.Press("Shoot");
		Assert.Equal(1, knight.weaponInUse.GetComponent<Item>().index);
		Stage.ShotClip();

		// Turn by itself does not finish the turn. OnReturnToIdle is what lands playerFacingRight
		// at false and flips the x scale negative.
		Stage.Press("Turn");
		knight.SendMessage("OnReturnToIdle");
		Assert.False(knight.playerFacingRight);
		Assert.True(knight.transform.localScale.x < 0);
	}

	/// <summary>
	/// Starts with no extra lives and 100 permanent money, so the death ends in game over and its
	/// money penalty is easy to read.
	/// </summary>
	[Fact]
	public void J19_KnightIsHitBlinksDiesLosesLifeAndMoneyThenGameOver()
	{
		Game.Fresh();
		GameState.SetInt("ExtraLifes", 0);
		GameState.SetInt("permanentMoney", 100);
		GameObject gameOver = null, danger = null;
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			gameOver = Game.Obj("GameOver", root);
			gameOver.SetActive(false);
			danger = Game.Obj("DangerIndicator", root, typeof(Animator), typeof(DangerIndicator));
		});
		Stage.Ready();
		// The ninja is placed on the knight. The first frame costs 17 HP (100 to 83, the hit size
		// in the difficulty 1 row of DifficultySetsHitDamageAndDeathPenalty) and starts
		// invulnerability, so half a second later HP is unchanged.
		Enemy.Enemy enemy = Stage.Enemy("Ninja", knight.transform.position);
		Engine.Step(1);
		Assert.Equal(83, knight.HP);
		Assert.True(knight.isInvulnerable);
		Engine.StepSeconds(0.5f);
		Assert.Equal(83, knight.HP);
		// Over 4 more seconds the ninja keeps landing hits after each invulnerable spell. 83 minus
		// four hits of 17 leaves 15, and at that HP the danger indicator's Active flag is expected
		// on.
		Engine.StepSeconds(4f);
		Assert.Equal(15, knight.HP);
		Assert.True(danger.GetComponent<Animator>().GetBool("Active"));

		// The next hit takes the 15 HP to 0. Death slows time to 0.3, keeps ExtraLifes at 0, takes
		// 10 of the 100 money and counts one death.
		Engine.StepSeconds(1.1f);
		Assert.Equal(0, knight.HP);
		Assert.Equal(0.3f, Time.timeScale);
		Assert.Equal(0, GameState.GetInt("ExtraLifes"));
		Assert.Equal(90, GameState.GetInt("permanentMoney"));
		Assert.Equal(1, GameState.GetInt("DeathsTotal"));
		// The game over screen only shows after the black screen fade-out is reported and one
		// frame runs.
		Stage.Root.BroadcastMessage("OnBlackScreenFadeOutFinish");
		Engine.Step(1);
		Assert.True(gameOver.activeSelf);
	}

	/// <summary>
	/// Seven kills at 10 money each pay 20 in total: kills 1 to 5 pay nothing and kills 6 and 7 pay
	/// 10 each, as in the (1, 6, 10) row of ComboMultiplierAndDifficultySetThePayout.
	/// </summary>
	[Fact]
	public void J20_ShotKillsBuildAStreakThatPaysAboveFive()
	{
		Game.Fresh();
		GryphonKnight.GryphonKnight knight = Stage.Build();
		Stage.Ready();
		for (int i = 0; i < 7; i++)
		{
			Enemy.Enemy enemy = Stage.Enemy("Viking" + i, knight.transform.position + new Vector3(3, 0, 0), 1, 10);
			Stage.Press("Shoot");
			Stage.ShotClip();
			Engine.Step(30);
			Assert.True(enemy.isDead);
		}
		// KillsTotal counts all seven kills, including the five that paid nothing.
		Assert.Equal(20, knight.money);
		Assert.Equal(7, GameState.GetInt("KillsTotal"));
		// After 4.1 seconds with no kill the streak is over. The next kill counts from one again,
		// so it adds nothing to the 20.
		Engine.StepSeconds(4.1f);
		Stage.Enemy("Late", knight.transform.position + new Vector3(3, 0, 0), 1, 10).takeDamage(1, knight.gameObject);
		Assert.Equal(20, knight.money);
	}

	[Fact]
	public void J21_GemsHeartsAndPotionsReachTheKnight()
	{
		Game.Fresh();
		// Consumable 0 (the shrink potion set up in the callback) is owned and equipped, two of
		// it.
		GameState.SetIntArray("Consumable", new int[] { 0 });
		GameState.SetInt("equipedConsumable", 0);
		GameState.SetInt("Consumable0quantity", 2);
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			GameObject potion = Stage.Item("ShrinkPotion", 0, typeof(ShrinkPotion));
			potion.GetComponent<ShrinkPotion>().GFX = Stage.Prefab(Stage.Sprite("ShrinkGlint", null));
			Stage.Consumables.allItems.Add(potion.GetComponent<Item>());
		});
		Stage.Ready();
		// Two hits bring HP to 66. The heart then restores it to 83, and the gem with power 3 adds
		// 3 money.
		knight.TakeDamage();
		knight.TakeDamage();
		Vector3 at = knight.transform.position;
		GameObject gem = Pickup("Gem", at + new Vector3(0, 0, 0), typeof(PowerUp));
		gem.GetComponent<PowerUp>().power = 3;
		GameObject heart = Pickup("Heart", at, typeof(HealthUp));
		// The far gem sits 6 right and 3 up, out of pickup reach. Its FlyHoming stays disabled as
		// Pickup leaves it.
		GameObject far = Pickup("FarGem", at + new Vector3(6, 3, 0), typeof(PowerUp));
		Engine.Step(2);
		Assert.Equal(3, knight.money);
		Assert.Equal(83, knight.HP);
		// A collected pickup is retagged from Collectable to Junk.
		Assert.Equal("Junk", gem.tag);

		// Using the potion takes the quantity from 2 to 1 and raises move speed by 20 percent from
		// the base 2.73 at once. The half-height scale only shows after a second.
		Stage.Press("Use");
		Assert.Equal(1, GameState.GetInt("Consumable0quantity"));
		Assert.Equal(2.73f * 1.2f, knight.moveSpeed, 3);
		Engine.StepSeconds(1);
		Assert.Equal(0.5f, knight.transform.localScale.y);
		// By 7.5 seconds after use, the far gem that was never reached is expected to be gone.
		Engine.StepSeconds(6.5f);
		Assert.True(far == null);
	}

	[Fact]
	public void J21_SquirePotionWithoutASquireIsRefunded()
	{
		Game.Fresh();
		// Consumable 4 is a SquirePowerUpPotion and no squire is equipped, so using it must leave
		// the quantity at 1. The loop creates indices 0 to 4 so index 4 exists.
		GameState.SetInt("Consumable4quantity", 1);
		GameState.SetInt("equipedConsumable", 4);
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			for (int i = 0; i < 5; i++)
				Stage.Consumables.allItems.Add(Stage.Item("Potion" + i, i, typeof(SquirePowerUpPotion)).GetComponent<Item>());
		});
		Stage.Ready();
		Stage.Press("Use");
		Assert.Equal(1, GameState.GetInt("Consumable4quantity"));
	}

	[Fact]
	public void J22_TapCyclesWeaponsAndHoldOpensTheWheel()
	{
		Game.Fresh();
		// Owning weapons 0 and 2 but not 1 shows that cycling skips unowned weapons: right from 0
		// lands on 2, and left from 2 returns to 0.
		GameState.SetIntArray("Weapon", new int[] { 0, 2 });
		GUI.WeaponWheel wheel = null;
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			for (int i = 1; i < 3; i++) Stage.Weapons.allItems.Add(Stage.Weapon("Weapon" + i, i, 10).GetComponent<Item>());
			foreach (Item item in Stage.Weapons.allItems) item.itemDisplayer = Displayer(item.name);
			wheel = Wheel(root);
		});
		Stage.Ready();
		Stage.Press("ChangeWeaponRight");
		Assert.Equal(2, GameState.GetInt("equipedWeapon"));
		Assert.Equal(2, knight.weaponInUse.GetComponent<Item>().index);
		Stage.Press("ChangeWeaponLeft");
		Assert.Equal(0, GameState.GetInt("equipedWeapon"));
		Assert.Equal(0, knight.weaponInUse.GetComponent<Item>().index);

		// Holding for 0.3 seconds passes the wheel's timeToOpen of 0.2. Time then runs at 0.05 and
		// the knight's input is off while the wheel is open.
		ReInput.SetButton("ChangeWeaponRight", true);
		Engine.StepSeconds(0.3f);
		Assert.True(wheel.IsOpen);
		Assert.Equal(0.05f, Time.timeScale);
		Assert.False(knight.inputEnabled);
		// The wheel closes in steps: the enter animation must have ended before the release is
		// read, and only the out-animation end restores time scale 1 and knight input.
		wheel.SendMessage("OnWeaponWheelEnterAnimationEnd");
		ReInput.SetButton("ChangeWeaponRight", false);
		Engine.Step(1);
		wheel.SendMessage("OnWheaponWheelOutAnimationEnd");
		Assert.Equal(1, Time.timeScale);
		Assert.True(knight.inputEnabled);
	}

	[Fact]
	public void J22_InventoryMenuEquipsAndCloses()
	{
		Game.Fresh();
		GameState.SetIntArray("Weapon", new int[] { 0, 1 });
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			Stage.Weapons.allItems.Add(Stage.Weapon("Weapon1", 1, 10).GetComponent<Item>());
			foreach (Item item in Stage.Weapons.allItems) item.itemDisplayer = Displayer(item.name);
			Stage.Controller.inventoryMenu = InventoryMenu();
		});
		Stage.Ready();
		// OnSelectButton opens the menu from Stage.Controller.inventoryMenu. The instance is only
		// there after a frame.
		Stage.Controller.SendMessage("OnSelectButton");
		Engine.Step(1);
		GUI.InventoryMenu menu = Stage.Controller.CurrentMenuInstance.GetComponent<GUI.InventoryMenu>();
		// Slot child 1 is the second of the three weapon slots built by InventoryMenu. Choosing it
		// and confirming equips weapon 1 and sets its Equiped animator flag.
		Transform slot1 = menu.transform.Find("Weapons/Slots").GetChild(1);
		slot1.GetComponent<GUI.InventorySlot>().choose();
		Stage.Press("Confirm");
		Assert.Equal(1, GameState.GetInt("equipedWeapon"));
		Assert.Equal(1, knight.weaponInUse.GetComponent<Item>().index);
		Assert.True(slot1.GetComponent<Animator>().GetBool("Equiped"));
		// The game runs again only after the menu reports its exit animation has finished and a
		// frame passes.
		menu.SendMessage("OnExitAnimationFinish");
		Engine.Step(1);
		Assert.True(Stage.Controller.GameRunning);
	}

	[Fact]
	public void J23_ShieldSquireTakesTheHitAndLosesALevel()
	{
		Game.Fresh();
		GryphonKnight.GryphonKnight knight = SquireStage(typeof(ShieldSquire));
		Squire squire = knight.currentSquire;
		// With power levels 2, 5 and 9, power 5 is level 2. The ninja's hit is absorbed: HP stays
		// 100 and the squire drops to level 1.
		squire.setPower(5);
		Engine.Step(1);
		Assert.Equal(2, squire.level);
		Stage.Enemy("Ninja", knight.transform.position);
		Engine.Step(2);
		Assert.Equal(100, knight.HP);
		Assert.Equal(1, squire.level);
	}

	[Fact]
	public void J23_FairySquireAtMaxLevelRevivesTheKnight()
	{
		Game.Fresh();
		GryphonKnight.GryphonKnight knight = SquireStage(typeof(FairySquire));
		Squire squire = knight.currentSquire;
		// Healing of 200 per second refills the knight within the one second stepped below. The
		// single blank sprite gives the healing animation something to show.
		squire.GetComponent<FairySquire>().healingPerSecond = 200;
		squire.GetComponent<FairySquire>().healingAnimation = new List<Sprite> { Engine.BlankSprite("Heal") };
		squire.setMaxPower();
		Engine.Step(1);
		// A hit at 1 HP brings the knight to 0. With the squire at max power, OnBlinkFinish stops
		// time at 0 instead of running the death.
		knight.HP = 1;
		knight.TakeDamage();
		Assert.Equal(0, knight.HP);
		Stage.Root.BroadcastMessage("OnBlinkFinish");
		Assert.Equal(0, Time.timeScale);
		// After a second the knight is back at 100 HP, time runs at 1, and the squire has spent
		// all its levels.
		Engine.StepSeconds(1);
		Assert.Equal(100, knight.HP);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0, squire.level);
		Assert.Contains(AchievementConstants.AC_REVIVE_FAIRY, Steamworks.SteamUserStats.Achievements);
	}

	[Fact]
	public void J23_DwarfSquireMultipliesMoneyByLevel()
	{
		Game.Fresh();
		GryphonKnight.GryphonKnight knight = SquireStage(typeof(DwarfSquire));
		// Power 9 is level 3. Six kills at 10 are expected to pay 16, where the same kills without
		// a squire pay 10 per ComboMultiplierAndDifficultySetThePayout.
		knight.currentSquire.setPower(9);
		Engine.Step(1);
		Kill(knight, 6, 10);
		Assert.Equal(16, knight.money);
	}

	[Fact]
	public void J23_ShadowAndDragonSquiresFireWhileTheKnightCharges()
	{
		Game.Fresh();
		GryphonKnight.GryphonKnight knight = SquireStage(typeof(ShadowSquire));
		knight.currentSquire.setPower(5);
		// Holding Shoot for 2.1 seconds at squire level 2 is expected to launch a Shadow clone. An
		// enemy with 1 HP placed one unit to its right dies within 1.5 seconds, the shadow is
		// destroyed, and the squire icon shows again.
		ReInput.SetButton("Shoot", true);
		Engine.StepSeconds(2.1f);
		Transform shadow = Stage.Root.transform.Find("Shadow(Clone)");
		Assert.NotNull(shadow);
		Enemy.Enemy enemy = Stage.Enemy("Ninja", shadow.position + new Vector3(1, 0, 0), 1);
		Engine.StepSeconds(1.5f);
		Assert.True(enemy.isDead);
		Assert.True(shadow == null);
		Assert.True(knight.currentSquire.transform.Find("Icon").GetComponent<Renderer>().enabled);

		// Game.Fresh in the middle resets the stage so the dragon squire is tried on a new one.
		// All three of its projectile fields hold the Fire prefab, so a Fire clone is expected at
		// any level.
		Game.Fresh();
		knight = SquireStage(typeof(DragonSquire));
		knight.currentSquire.setPower(5);
		Engine.Step(1);
		ReInput.SetButton("Shoot", true);
		Engine.StepSeconds(2.1f);
		Assert.NotNull(Stage.Root.transform.Find("Fire(Clone)"));
	}

	[Fact]
	public void J24_DashArtifactDashesOnADoubleTapThenCoolsDown()
	{
		Game.Fresh();
		// Owns artifact 0 at level 1. The values set below are read as a 0.3 second double-tap
		// window, a 0.2 second dash at speed 12, and a 1 second cooldown.
		GameState.SetIntArray("Artifact", new int[] { 0 });
		GameState.SetInt("Artifact0level", 1);
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			GameObject dash = Stage.Item("Dash", 0, typeof(GryphonKnight.DashArtifact));
			GryphonKnight.DashArtifact artifact = dash.GetComponent<GryphonKnight.DashArtifact>();
			artifact.activationInterval = 0.3f;
			artifact.dashDuration = 0.2f;
			artifact.dashSpeed = 12;
			artifact.cooldown = 1;
			Stage.Artifacts.allItems.Add(dash.GetComponent<Item>());
		});
		Stage.Ready();
		float x = knight.transform.position.x;
		// Each Tap spans 4 frames, so two taps fall inside the 0.3 second window and start the
		// dash. During the dash, velocity x is 12 and input is off.
		Tap("Right");
		Tap("Right");
		Assert.Equal(12, knight.velocity.x);
		Assert.False(knight.inputEnabled);
		Engine.StepSeconds(0.3f);
		Assert.True(knight.inputEnabled);
		// 0.2 seconds at speed 12 is 2.4 units. The 2.2 to 3 range allows for the frames around
		// the dash.
		Assert.InRange(knight.transform.position.x - x, 2.2f, 3f);
		// The second double tap comes about 0.3 seconds after the dash, inside the 1 second
		// cooldown. No dash starts and input stays enabled.
		Tap("Left");
		Tap("Left");
		Assert.True(knight.inputEnabled);
	}

	[Fact]
	public void J25_ConditionsReachTheKnightAndTheCoopAvatar()
	{
		Game.Fresh();
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			Stage.Coop.CoopAvatarPrefab = CoopAvatar();
			// Talk stops knight input at once and resumes it after a delay of 1, so coop is held
			// for about a second.
			Boss.Cutscene("Talk", Boss.Act(Stage.Knight.gameObject, "stopInput"), new CutsceneManager.Action { actor = Stage.Knight.gameObject, method = "resumeInput", trigger = "", delay = 1 });
		});
		Stage.Ready();
		// SetCoopEnabled returns whether the toggle took effect. The avatar spawns at the knight's
		// position plus spawnOffset.
		Assert.True(Stage.Coop.SetCoopEnabled(true, false));
		CoopAvatar avatar = Stage.Coop.CoopAvatar;
		Assert.NotNull(avatar);
		Assert.Equal(knight.transform.position + Stage.Coop.spawnOffset, avatar.transform.position);

		// The 0.5 by 0.5 cloud on the knight halves move speed to 1.365 and, because it applies
		// damage, takes the 17 that leaves 83 HP.
		GameObject cloud = Poison(knight.transform.position);
		Engine.Step(2);
		Assert.Equal(2.73f / 2, knight.moveSpeed, 3);
		Assert.Equal(83, knight.HP);
		// Moved onto the avatar, the cloud halves the avatar's speed too and makes it
		// invulnerable. By 3.1 seconds later the knight's speed is back to 2.73.
		cloud.transform.position = avatar.transform.position;
		Engine.Step(2);
		Assert.Equal(2.73f / 2, avatar.speed, 3);
		Assert.True(avatar.IsInvulnerable);
		Engine.StepSeconds(3.1f);
		Assert.Equal(2.73f, knight.moveSpeed, 3);

		// A cutscene start hides the avatar. After TryShowCoop, disabling coop is still accepted,
		// and the avatar is destroyed a frame later.
		knight.OnCutsceneStart();
		Assert.False(avatar.gameObject.activeSelf);
		knight.TryShowCoop();
		Assert.True(Stage.Coop.SetCoopEnabled(false, false));
		Engine.Step(1);
		Assert.True(avatar == null);

		// an ordinary cutscene holds coop while it plays; once it is over the avatar comes back
		Assert.True(Stage.Coop.SetCoopEnabled(true, false));
		Stage.Root.GetComponent<CutsceneManager>().startCutscene("Talk");
		Engine.Step(2);
		Assert.False(Stage.Coop.CanToggleCoop());
		Assert.False(Stage.Coop.CoopAvatar.gameObject.activeSelf);
		Engine.StepSeconds(1.1f);
		Assert.True(Stage.Coop.CoopAvatar.gameObject.activeSelf);
		Assert.True(Stage.Coop.SetCoopEnabled(false, false));

		// a beaten stage holds it until the stage is gone; in the next stage it toggles again
		Stage.Root.BroadcastMessage("BCStageBeaten");
		Assert.False(Stage.Coop.SetCoopEnabled(true, false));
		UnityEngine.Object.Destroy(Stage.Root);
		Engine.Step(1);
		Stage.Build();
		Stage.Ready();
		Assert.True(Stage.Coop.SetCoopEnabled(true, false));
		Assert.NotNull(Stage.Coop.CoopAvatar);
	}

	[Fact]
	public void J26_MagicalStoneAwardsTheArtifactAndShowsThePopup()
	{
		Game.Fresh();
		// Loads a scene named ForestStage1 first, because the forest-artifact achievement is
		// checked after the stone awards its artifact.
		Engine.RegisterScene("ForestStage1", () => { });
		Engine.LoadScene("ForestStage1");
		GameObject popup = null;
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			GameObject artifact = Stage.Item("Waterbreathing", 0);
			artifact.GetComponent<Item>().itemDisplayer = Displayer("Waterbreathing");
			Stage.Artifacts.allItems.Add(artifact.GetComponent<Item>());
			popup = Stage.Prefab(Game.Obj("PopUp", null, typeof(SpriteRenderer)));
			// The popup prefab gets the Header children the popup fills in: Icon and Labels as
			// bare objects, and Title and Description with TextMesh.
			foreach (string path in new[] { "Header/Icon", "Header/Labels" }) Child(popup.transform, path);
			foreach (string path in new[] { "Header/Title", "Header/Description" }) Child(popup.transform, path).AddComponent<TextMesh>();
			popup.AddComponent<GUI.PopUp>();
		});
		Stage.Ready();
		GameObject stone = null;
		Engine.Build(() => {
			stone = Game.Obj("MagicalStone", null, typeof(Animator), typeof(BoxCollider2D), typeof(MagicalStone));
			Game.Obj("SFXArea", stone.transform, typeof(BoxCollider2D));
			MagicalStone magical = stone.GetComponent<MagicalStone>();
			magical.inventory = Stage.Artifacts;
			magical.popup = popup;
		});
		Engine.Step(1);
		// The stone is built one frame before it is moved onto the knight. The frame after the
		// move, artifact 0 is owned, ArtifactFound0 is in the Compendium, and a Waterbreathing
		// clone is a child of the knight.
		stone.transform.position = knight.transform.position;
		Engine.Step(1);
		Assert.Equal(new int[] { 0 }, GameState.GetIntArray("Artifact"));
		Assert.Contains("ArtifactFound0", GameState.GetStringArray("Compendium"));
		Assert.NotNull(knight.transform.Find("Waterbreathing(Clone)"));
		Assert.Contains(AchievementConstants.AC_FIND_FOREST_ARTIFACT, Steamworks.SteamUserStats.Achievements);

		// showPopup opens the popup as the controller's current menu, titled from the artifact's
		// displayer, and pauses the game until Cancel.
		stone.SendMessage("showPopup");
		GameObject shown = Stage.Controller.CurrentMenuInstance;
		Assert.Equal("Waterbreathing", shown.transform.Find("Header/Title").GetComponent<TextMesh>().text);
		Assert.False(Stage.Controller.GameRunning);
		Stage.Press("Cancel");
		Assert.True(Stage.Controller.GameRunning);

		// awardSpecterCrossbuster is expected to leave the Weapon array holding every index from 0
		// to 8.
		stone.GetComponent<MagicalStone>().awardSpecterCrossbuster();
		Assert.Equal(new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }, GameState.GetIntArray("Weapon"));
	}

	/// <summary>
	/// Hit damage per difficulty is 13, 17 and 26 (100 minus 87, 83 and 74). The death penalty
	/// takes 0, 10 and 20 of 100 permanent money.
	/// </summary>
	[Theory]
	[InlineData(0, 87, 5, 100)]
	[InlineData(1, 83, 4, 90)]
	[InlineData(2, 74, 4, 80)]
	public void DifficultySetsHitDamageAndDeathPenalty(int difficulty, int hpAfterHit, int lives, int money)
	{
		Game.Fresh();
		GameState.SetInt("CurrentDifficulty", difficulty);
		GameState.SetInt("permanentMoney", 100);
		GryphonKnight.GryphonKnight knight = Stage.Build();
		Stage.Ready();
		knight.TakeDamage();
		Assert.Equal(hpAfterHit, knight.HP);
		// Setting HP to 1 makes the second hit fatal, so the ExtraLifes and permanentMoney reads
		// show the death penalty.
		knight.HP = 1;
		knight.TakeDamage();
		Assert.Equal(lives, GameState.GetInt("ExtraLifes"));
		Assert.Equal(money, GameState.GetInt("permanentMoney"));
	}

	/// <summary>
	/// At difficulty 1, 5 kills pay nothing and 6 kills pay 10. Difficulty 0 pays 5 and difficulty
	/// 2 pays 20 for the same 6 kills. Longer streaks pay 170 for 21 kills and 780 for 51.
	/// </summary>
	[Theory]
	[InlineData(1, 5, 0)]
	[InlineData(1, 6, 10)]
	[InlineData(0, 6, 5)]
	[InlineData(2, 6, 20)]
	[InlineData(1, 21, 170)]
	[InlineData(1, 51, 780)]
	public void ComboMultiplierAndDifficultySetThePayout(int difficulty, int kills, int money)
	{
		Game.Fresh();
		GameState.SetInt("CurrentDifficulty", difficulty);
		GryphonKnight.GryphonKnight knight = Stage.Build();
		Stage.Ready();
		Kill(knight, kills, 10);
		Assert.Equal(money, knight.money);
	}

	/// <summary>
	/// 50 rises to 60 in two seconds, which is 5 per second. -10 rises only to -8, which is 1 per
	/// second below zero. 100 stays at 100. The range allows one point under each target.
	/// </summary>
	[Theory]
	[InlineData(50, 60)]
	[InlineData(-10, -8)]
	[InlineData(100, 100)]
	public void WPRegainsFivePerSecondAndSlowerBelowZero(int startWP, int afterTwoSeconds)
	{
		Game.Fresh();
		GryphonKnight.GryphonKnight knight = Stage.Build();
		Stage.Ready();
		knight.WP = startWP;
		Engine.StepSeconds(2);
		Assert.InRange(knight.WP, afterTwoSeconds - 1, afterTwoSeconds);
	}

	/// <summary>
	/// With levels at 2, 5 and 9: power 3 is level 1, 1 past the threshold of 2, needing 3 more to
	/// reach 5. Power 5 is level 2, 0 past, needing 4 to reach 9. Power 20 is capped at level 3
	/// with 0 needed. losePower drops one level but not below 0.
	/// </summary>
	[Theory]
	[InlineData(0, 0, 0, 2)]
	[InlineData(3, 1, 1, 3)]
	[InlineData(5, 2, 0, 4)]
	[InlineData(20, 3, 0, 0)]
	public void SquirePowerSetsLevelAndProgress(int power, int level, int relativePower, int needed)
	{
		Game.Fresh();
		GryphonKnight.GryphonKnight knight = SquireStage(typeof(DwarfSquire));
		Squire squire = knight.currentSquire;
		squire.setPower(power);
		Assert.Equal(level, squire.level);
		Assert.Equal(relativePower, squire.relativePower);
		Assert.Equal(needed, squire.totalPowerNeededToUpgrade);
		squire.losePower();
		Assert.Equal(Math.Max(level - 1, 0), squire.level);
	}

	/// <summary>
	/// Health reads 12 at level 1 and 16 at level 3. Magic reads 150 at level 2 and 200 at level 3.
	/// Speed steps 0.13 a level over the base 2.73, giving 2.86 at level 1 and 3.12 at level 3.
	/// </summary>
	[Theory]
	[InlineData(typeof(GryphonKnight.HealthArtifact), 1, 12f)]
	[InlineData(typeof(GryphonKnight.HealthArtifact), 3, 16f)]
	[InlineData(typeof(GryphonKnight.MagicArtifact), 2, 150f)]
	[InlineData(typeof(GryphonKnight.MagicArtifact), 3, 200f)]
	[InlineData(typeof(GryphonKnight.SpeedArtifact), 1, 2.86f)]
	[InlineData(typeof(GryphonKnight.SpeedArtifact), 3, 3.12f)]
	public void ArtifactLevelSetsMaxHPWPOrSpeed(Type artifact, int level, float value)
	{
		Game.Fresh();
		GameState.SetIntArray("Artifact", new int[] { 0 });
		GameState.SetInt("Artifact0level", level);
		GryphonKnight.GryphonKnight knight = Stage.Build(root => Stage.Artifacts.allItems.Add(Stage.Item(artifact.Name, 0, artifact).GetComponent<Item>()));
		// Only one frame is stepped after building, without Stage.Ready, before the knight's stat
		// is read.
		Engine.Step(1);
		// Health artifacts are checked on maximumHP and magic artifacts on WP itself. Any other
		// type is read as move speed.
		float actual = artifact == typeof(GryphonKnight.HealthArtifact) ? knight.maximumHP : artifact == typeof(GryphonKnight.MagicArtifact) ? knight.WP : knight.moveSpeed;
		Assert.Equal(value, actual, 3);
	}

	// A stage whose knight has the squire (levels at 2, 5, 9 power) equipped.
	private static GryphonKnight.GryphonKnight SquireStage(Type behaviour)
	{
		GameState.SetIntArray("Squire", new int[] { 0 });
		GameState.SetInt("equipedSquire", 0);
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			// The squire item carries Animator, Squire and the chosen behaviour type. Its
			// powerLevels give level thresholds of 2, 5 and 9 power.
			GameObject squire = Stage.Item(behaviour.Name, 0, typeof(Animator), typeof(Squire), behaviour);
			squire.GetComponent<Squire>().powerLevels = new List<int> { 2, 5, 9 };
			// Icon (with its Animator and ShotPivot) and HealingSurge are the children squire
			// behaviours look up under the squire.
			GameObject icon = Stage.Sprite("Icon", squire.transform);
			icon.AddComponent<Animator>();
			Game.Obj("ShotPivot", icon.transform);
			Stage.Sprite("HealingSurge", squire.transform);
			// Shadow and dragon settings are filled only when the behaviour type has those
			// components. The other squires skip both blocks.
			ShadowSquire shadow = squire.GetComponent<ShadowSquire>();
			if (shadow != null)
			{
				shadow.maxAngle = 45;
				shadow.minAngle = -45;
				shadow.shadowProjectile = Stage.Prefab(Stage.Sprite("Shadow", null));
				shadow.shadowProjectile.AddComponent<BoxCollider2D>();
				shadow.shadowProjectile.AddComponent<Rigidbody2D>();
				shadow.shadowProjectile.AddComponent<GryphonKnight.ShadowProjectile>();
			}
			DragonSquire dragon = squire.GetComponent<DragonSquire>();
			if (dragon != null)
			{
				dragon.maxAngle = 45;
				dragon.minAngle = -45;
				// All three dragon projectile levels share one Fire prefab, so a Fire clone
				// appears whatever the squire level.
				dragon.projectile = dragon.midLevelProjectile = dragon.lastLevelProjectile = Stage.Projectile("Fire", 1);
			}
			Stage.Squires.allItems.Add(squire.GetComponent<Item>());
		});
		Stage.Ready();
		return knight;
	}

	// Enemies die as Enemy.takeDamage reports them: OnKill to the knight.
	private static void Kill(GryphonKnight.GryphonKnight knight, int kills, int money)
	{
		// Each kill is one OnKill broadcast whose object array holds a position, the money value
		// and three flags passed as false.
		for (int i = 0; i < kills; i++)
			knight.BroadcastMessage("OnKill", new object[] { Vector3.zero, money, false, false, false });
	}

	// A dropped pickup: Animator, FlyHoming (off until it homes), a trigger, tagged Collectable.
	private static GameObject Pickup(string name, Vector3 position, Type kind)
	{
		GameObject pickup = null;
		// Built inside Engine.Build like other stage objects. The pickup starts at the given
		// position with a BoxCollider2D trigger shape.
		Engine.Build(() => {
			pickup = Stage.Sprite(name, null);
			pickup.tag = "Collectable";
			pickup.transform.position = position;
			pickup.AddComponent<Animator>();
			pickup.AddComponent<BoxCollider2D>();
			pickup.AddComponent<Enemy.FlyHoming>().enabled = false;
			pickup.AddComponent(kind);
		});
		return pickup;
	}

	// A poison cloud that also hurts.
	private static GameObject Poison(Vector3 position)
	{
		GameObject cloud = null;
		Engine.Build(() => {
			cloud = Game.Obj("PoisonCloud", null, typeof(BoxCollider2D), typeof(ConditionWithDamage));
			cloud.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
			cloud.transform.position = position;
			ConditionWithDamage condition = cloud.GetComponent<ConditionWithDamage>();
			// The condition type and the damage switch are private fields, so they are set by
			// reflection to Poison and true.
			typeof(ConditionWithDamage).GetField("_condition", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(condition, KnightConditions.ConditionTypes.Poison);
			typeof(ConditionWithDamage).GetField("_applyDamage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(condition, true);
		});
		return cloud;
	}

	// The second player's squire avatar prefab.
	private static GameObject CoopAvatar()
	{
		GameObject avatar = Stage.Sprite("CoopAvatar", null);
		// The root is tagged PlayerBounds, and the HurtBox child tagged Player is what hits land
		// on. It uses the same 2, 5, 9 levels as SquireStage and is flagged as the coop squire.
		avatar.tag = "PlayerBounds";
		foreach (Type t in new[] { typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Squire), typeof(CoopAvatar), typeof(CoopAnimator), typeof(CoopConditions) }) avatar.AddComponent(t);
		avatar.GetComponent<Squire>().powerLevels = new List<int> { 2, 5, 9 };
		avatar.GetComponent<Squire>().IsCoopSquire = true;
		avatar.GetComponent<CoopAvatar>().projectile = Stage.Projectile("CoopProjectile", 1);
		GameObject hurt = Game.Obj("HurtBox", avatar.transform, typeof(BoxCollider2D));
		hurt.tag = "Player";
		return Stage.Prefab(avatar);
	}

	// An item's displayer: Icon, Title and level descriptions.
	private static GameObject Displayer(string title)
	{
		GameObject displayer = Game.Obj(title + "Displayer", null);
		Stage.Sprite("Icon", displayer.transform);
		Game.Obj("Title", displayer.transform, typeof(TextMesh)).GetComponent<TextMesh>().text = title;
		// Child makes the Descriptions parent and its child named 1 holding the level 1 text. The
		// bare Description TextMesh is a separate child.
		Child(displayer.transform, "Descriptions/1").AddComponent<TextMesh>().text = title + " level 1";
		Game.Obj("Description", displayer.transform, typeof(TextMesh));
		return Stage.Prefab(displayer);
	}

	// The weapon wheel under a HUD object: slot i is child i, then the cursor.
	private static GUI.WeaponWheel Wheel(Transform root)
	{
		GameObject go = Game.Obj("WeaponWheel", Game.Obj("HUD", root).transform, typeof(Animator));
		// Slots 0 to 8 are children 0 to 8 and the cursor is child 9. GetChild(8) therefore makes
		// the last slot the center slot.
		for (int i = 0; i < 9; i++) Game.Obj("Slot" + i, go.transform, typeof(GUI.InventorySlot));
		Game.Obj("WeaponWheelCursor", go.transform);
		GUI.WeaponWheel wheel = go.AddComponent<GUI.WeaponWheel>();
		wheel.timeToOpen = 0.2f;
		// The wheel lists the weapon, consumable and squire inventories of the stage.
		wheel.Inventories = new List<Inventory> { Stage.Weapons, Stage.Consumables, Stage.Squires };
		wheel.centerSlot = go.transform.GetChild(8).GetComponent<GUI.InventorySlot>();
		return wheel;
	}

	// The in-stage inventory menu prefab: weapon slots, squire and potion slots, rune slots, description.
	private static GameObject InventoryMenu()
	{
		GameObject menu = Game.Obj("InventoryMenu", null, typeof(Animator));
		// Each of the four containers gets three slots with Animator and InventorySlot.
		// J22_InventoryMenuEquipsAndCloses picks slot 1 under Weapons/Slots.
		foreach (string container in new[] { "Weapons/Slots", "SquiresAndPotions/PotionsSlots", "SquiresAndPotions/SquiresSlots", "Runes/Slots" })
		{
			Transform slots = Child(menu.transform, container).transform;
			for (int i = 0; i < 3; i++) Game.Obj("Slot" + i, slots, typeof(Animator), typeof(GUI.InventorySlot));
		}
		Child(menu.transform, "Description/SelectedTitle").AddComponent<TextMesh>();
		Child(menu.transform, "Description/SelectedDescription").AddComponent<TextMesh>();
		GUI.InventoryMenu inventory = menu.AddComponent<GUI.InventoryMenu>();
		inventory.weaponInventory = Stage.Weapons;
		inventory.consumableInventory = Stage.Consumables;
		inventory.squireInventory = Stage.Squires;
		inventory.artifactInventory = Stage.Artifacts;
		return Stage.Prefab(menu);
	}

	// The object at path under parent, made along the way.
	private static GameObject Child(Transform parent, string path)
	{
		// Existing segments are reused and missing ones created, so Header/Icon and then
		// Header/Labels share one Header object.
		foreach (string name in path.Split('/'))
		{
			Transform next = parent.Find(name);
			parent = next != null ? next : Game.Obj(name, parent).transform;
		}
		return parent.gameObject;
	}

	// Pushes the stick fully one way for two frames, then lets go.
	private static void Tap(string direction)
	{
		// Two frames pushed and two released, so two Taps span 8 frames, well inside a 0.3 second
		// double-tap window.
		ReInput.SetAxis(direction, 1);
		Engine.Step(2);
		ReInput.SetAxis(direction, 0);
		Engine.Step(2);
	}
}
