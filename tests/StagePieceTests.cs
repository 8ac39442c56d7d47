/*
 * Builds single stage pieces inside Stage.Build's extra callback using Piece, Node, Eye and
 * TowerDoor, then drives them either with a real knight shot (Stage.Press Shoot followed by
 * Stage.ShotClip) or by sending their animation-event and broadcast messages directly. Assertions
 * read Animator bools, Node flags, GameState arrays such as StageParameters, Compendium and
 * EnemyKills, and the AudioSources on Root. Nodes built by the Node helper have no collider, so a
 * node is entered only when a test broadcasts OnBCEnterNode. Some tests call Stage.Ready and some
 * only step frames; the barrier and mirror checks need Ready, because they test the knight's input
 * being taken away and given back.
 */
using System;
using System.Collections.Generic;
using GUI;
using MelteLor;
using UnityEngine;
using Xunit;

// J29 puzzles, switches, doors, teleports and traps; J30 cameos and prisoners; then the tower door's two sides and the pieces' sounds.
public class StagePieceTests
{
	/// <summary>
	/// Traces one shot through the whole puzzle: the knight hits the cannon, the cannon's shot
	/// enters the redirect cannon, and the redirected shot reaches PuzzleEnd, which opens the
	/// node's left way, shows the hand and arrow, lights the door's blue lamp and saves the result.
	/// </summary>
	[Fact]
	public void J29_ShotPuzzleRoutesTheShotOpensTheWayShowsTheHandAndIsSaved()
	{
		Game.Fresh();
		GameObject cannon = null, redirect = null, goHand = null, door = null;
		Node node = null;
		Stage.Build(root => {
			node = Node(root, "PuzzleNode", 0);
			node.canGoLeft = node.canGoRight = true;
			goHand = Game.Obj("GoHand", root, typeof(GoHand));
			// One hand and one arrow per direction; Active later lists which of these are shown.
			foreach (string way in new[] { "Up", "Down", "Left", "Right" }) { Game.Obj("GoHand_" + way, goHand.transform); Game.Obj("GoArrow_" + way, goHand.transform); }
			door = TowerDoor(root, node);
			// A single shot prefab, with a 0.3 collider, is shared by both cannons.
			GameObject shot = Stage.Prefab(Piece("PuzzleShot", null, 0, 0, 0.3f, typeof(Rigidbody2D), typeof(Animator)));

			// The cannon at the origin is in the knight's line of fire; the knight's hit sets its
			// Shoot bool, and the shot itself leaves only on OnShootAnimation.
			cannon = Piece("PuzzleCannon", root, 0, 0, 1, typeof(Animator));
			Game.Obj("ShotPivot", cannon.transform).transform.localPosition = new Vector3(0, 0.6f, 0);
			Stage.Sprite("0", cannon.transform);
			Game.Obj("HitDecoy", cannon.transform, typeof(BoxCollider2D)).GetComponent<Collider2D>().enabled = false;
			PuzzleCannon c = cannon.AddComponent<PuzzleCannon>();
			c.shotCannon = 0;
			c.shotSpeed = 6;
			c.projectile = shot;

			// Entry4 sits at y 2.1 straight above the cannon, and the sequence sends what comes in
			// through entry 4 out through Exit2, at x 0.8, toward PuzzleEnd at (5, 3).
			redirect = Piece("RedirectCannon", root, 0, 3, 0.5f, typeof(Animator));
			Game.Obj("ShotPivot", redirect.transform).transform.localPosition = new Vector3(0.8f, 0, 0);
			Game.Obj("HitDecoy", redirect.transform, typeof(BoxCollider2D)).GetComponent<Collider2D>().enabled = false;
			Piece("Entry4", redirect.transform, 0, 2.1f, 0.5f, typeof(PuzzleEntry));
			Piece("Exit2", redirect.transform, 0.8f, 3, 0.3f);
			RedirectCannon r = redirect.AddComponent<RedirectCannon>();
			r.redirectSequence.Add(new RedirectCannon.RedirectState { exit = 2, entry = 4 });
			r.shotSpeed = 6;
			r.projectile = shot;

			PuzzleEnd end = Piece("PuzzleEnd", root, 5, 3, 1, typeof(Animator), typeof(PuzzleEnd)).GetComponent<PuzzleEnd>();
			end.message = "completeBlueSide";
			end.shouldSave = true;
			end.node = node;
		});
		Stage.Ready();
		Stage.Press("Shoot");
		Stage.ShotClip();
		Engine.StepSeconds(1f);
		Assert.True(cannon.GetComponent<Animator>().GetBool("Shoot"));

		cannon.SendMessage("OnShootAnimation");
		// The 1.25 units from the cannon's ShotPivot at y 0.6 to the bottom of Entry4 at 1.85 take
		// about 0.2 s at speed 6, well inside the half second; the entry takes in the shot, so no
		// clone is left under Root.
		Engine.StepSeconds(0.5f);
		Assert.True(redirect.GetComponent<Animator>().GetBool("Shoot"));
		Assert.Null(GameObject.Find("Root/PuzzleShot(Clone)"));

		redirect.SendMessage("OnShootAnimation");
		// From x 0.8 to PuzzleEnd's left edge at 4.5 is 3.7 units, about 0.6 s at speed 6.
		Engine.StepSeconds(1f);
		Assert.True(node.leftIsMain);
		Assert.Equal(new[] { "GoArrow_Right", "GoHand_Left" }, Active(goHand.transform));
		Assert.True(door.transform.Find("BlueComplete").GetComponent<Renderer>().enabled);
		// The end's message is completeBlueSide, yet the saved parameter is shotPuzzleSolved, the
		// same key the tower-door theory seeds for the blue side.
		Assert.Equal(new[] { "shotPuzzleSolved" }, GameState.GetStringArray("StageParameters"));
	}

	/// <summary>
	/// Five element eyes set the gong's element bools; a knight shot at the gong then gives a
	/// Strong hit, which opens the panel, lets the node go right and shakes the camera until the
	/// panel's open animation ends.
	/// </summary>
	[Fact]
	public void J29_ElementEyesLightTheGongWhoseStrongHitOpensTheNinjaPanel()
	{
		Game.Fresh();
		// Owning weapons 0 and 1 with 1 equipped makes the Lance, with 10 WP cost, the weapon in
		// use; it is added to allItems inside extra so it exists before the knight wakes.
		GameState.SetIntArray("Weapon", new int[] { 0, 1 });
		GameState.SetInt("equipedWeapon", 1);
		Node node = null;
		GameObject gong = null, panel = null;
		List<Enemy.Enemy> eyes = new List<Enemy.Enemy>();
		Stage.Build(root => {
			Stage.Weapons.allItems.Add(Stage.Weapon("Lance", 1, 10).GetComponent<Item>());
			Stage.Camera.speed = 2;
			Stage.Camera.gameObject.AddComponent<Rigidbody2D>();
			node = Node(root, "GongNode", 14);
			// This node alone gets a collider, so the moving camera can reach it by contact rather
			// than by a broadcast.
			node.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
			NodeExit exit = Game.Obj("Go_Right", node.transform, typeof(BoxCollider2D), typeof(NodeExit)).GetComponent<NodeExit>();
			exit.GetComponent<Collider2D>().enabled = false;
			gong = Piece("Gong", root, 17, 0, 1, typeof(Animator), typeof(Gong));
			gong.GetComponent<Gong>().node = node;
			gong.GetComponent<Gong>().message = "OnBCGongActivated";
			panel = Piece("NinjaSecretPannel", root, 20, 3, 1, typeof(Animator), typeof(NinjaSecretPannel));
			panel.GetComponent<NinjaSecretPannel>().node = node;
			panel.GetComponent<NinjaSecretPannel>().mainCamera = Stage.Camera;
			string[] elements = { "Air", "Earth", "Fire", "Void", "Water" };
			// The eyes stand at x -2 to 2 on y 3, each broadcasting OnBC<Element>ElementHit when
			// it dies.
			for (int i = 0; i < elements.Length; i++) eyes.Add(Eye(root, "OnBC" + elements[i] + "ElementHit", i - 2, 3));
		});
		Stage.Ready();
		foreach (Enemy.Enemy eye in eyes) eye.takeDamage(1, Stage.Knight.gameObject);
		// Right after the five kills only Earth shows on the gong; the other four show once the
		// camera has moved to the gong's node.
		Assert.True(gong.GetComponent<Animator>().GetBool("Earth"));
		Assert.False(gong.GetComponent<Animator>().GetBool("Air"));

		// Sends the camera right; at speed 2 it stops on the node at x 14 within the 8 seconds.
		Stage.Root.BroadcastMessage("OnBCLeftNode", Vector2.right);
		Engine.StepSeconds(8);
		Assert.Equal(14, Stage.Camera.transform.position.x, 1);
		foreach (string element in new[] { "Air", "Fire", "Void", "Water" }) Assert.True(gong.GetComponent<Animator>().GetBool(element));

		Stage.Press("Shoot");
		Stage.ShotClip();
		Engine.StepSeconds(1.5f);
		Assert.True(gong.GetComponent<Animator>().GetBool("Strong"));
		Assert.True(panel.GetComponent<Animator>().GetBool("Open"));
		Assert.True(node.canGoRight);
		Assert.True(Stage.Camera.isShaking);
		panel.SendMessage("OnOpenAnimationEnd");
		// Two frames after OnOpenAnimationEnd the shake has stopped and the node's Go_Right exit
		// is on.
		Engine.Step(2);
		Assert.False(Stage.Camera.isShaking);
		Assert.True(node.transform.Find("Go_Right").GetComponent<Collider2D>().enabled);
	}

	/// <summary>
	/// Checks that the mirror takes input away, moves the knight and camera to the teleporter's
	/// targets, and later gives input back.
	/// </summary>
	[Fact]
	public void J29_MirrorTeleportsKnightAndCameraThroughTheBlackScreenAndGivesInputBack()
	{
		Game.Fresh();
		GameObject mirror = null, fx = null;
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			GameObject black = Stage.Sprite("BlackScreen", root);
			// The black screen starts fully transparent, so the teleport's fade has something to
			// darken.
			black.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
			black.AddComponent<BlackScreen>();
			Game.Obj("Go_Hand", Game.Obj("5_GUI", root).transform);
			mirror = Piece("Mirror", root, 0, -3, 1, typeof(Animator), typeof(TeleportingMirror), typeof(Teleporter));
			// The mirror is flipped on x and its own collider is off, so it opens only through the
			// openMirrorPortal message below.
			mirror.transform.localScale = new Vector3(-1, 1, 1);
			mirror.GetComponent<Collider2D>().enabled = false;
			Game.Obj("MirrorFrontDeactivated", mirror.transform, typeof(BoxCollider2D));
			Game.Obj("MirrorFrontActivated", mirror.transform, typeof(BoxCollider2D)).GetComponent<Collider2D>().enabled = false;
			Teleporter teleporter = mirror.GetComponent<Teleporter>();
			teleporter.knightPosition = new Vector3(26, 2, 10);
			teleporter.cameraPositions = new List<Vector3> { new Vector3(30, 0, -10) };
			teleporter.mainCamera = Stage.Camera;
			teleporter.FX = fx = Stage.Prefab(Game.Obj("TeleportFX", null));
		});
		Stage.Ready();
		Engine.StepSeconds(2f);
		// The mirror is moved onto the knight after the 2-second wait, so the portal opens where
		// he is.
		mirror.transform.position = knight.transform.position;
		mirror.SendMessage("openMirrorPortal");
		Engine.Step(2);
		Assert.False(knight.inputEnabled);

		Engine.StepSeconds(2.1f);
		// After 2.1 s the knight is at (26, 2) and the camera at (30, 0, -10), yet input is still
		// off; it returns only after another 2.1 s.
		Assert.Equal(new Vector2(26, 2), (Vector2)knight.transform.position);
		Assert.Equal(new Vector3(30, 0, -10), Stage.Camera.transform.position);
		Assert.False(knight.inputEnabled);
		Engine.StepSeconds(2.1f);
		Assert.True(knight.inputEnabled);
		// The FX prefab has been instanced twice by the end of the teleport.
		Assert.Equal(2, Count("TeleportFX(Clone)"));
	}

	/// <summary>
	/// Runs every trap for about two seconds from the moment they are built, then, after Ready,
	/// checks that the barrier takes input away and pushes the knight 1.5 units down.
	/// </summary>
	[Fact]
	public void J29_TrapsRiseRotateFallAndBurnAndTheBarrierPushesTheKnightDown()
	{
		Game.Fresh();
		GameObject spikes = null, blades = null, orb = null, block = null, ray = null, column = null;
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			spikes = Piece("SpikeTrap", root, 2, -3, 1, typeof(Animator), typeof(SpikeTrap));
			spikes.GetComponent<SpikeTrap>().timeDown = 1;
			spikes.GetComponent<SpikeTrap>().timeUp = 1;
			blades = Piece("ShurikenTrap", root, 3, -3, 1, typeof(Animator), typeof(ShurikenTrap));
			// Allowed only on difficulty 2 while Stage.Build defaults CurrentDifficulty to 1, so
			// the trap is already gone when Build returns.
			blades.GetComponent<ShurikenTrap>().difficulties = new List<int> { 2 };
			orb = Piece("RotatingTrap", root, 4, 3, 1, typeof(RotatingTrap));
			orb.GetComponent<RotatingTrap>().rotationSpeed = 90;
			block = Piece("FallingBlock", root, 5, 4, 1, typeof(FallingBlock));
			FallingBlock falling = block.GetComponent<FallingBlock>();
			falling.warningTime = 0.5f;
			// With no warning movement the block waits 0.5 s, then falls at 4: over the remaining
			// 0.6 s of the 1.1-second step it drops 2.4 units from y 4 to about 1.6, inside 1.5 to
			// 2.5.
			falling.warningSpeed = 0;
			falling.fallingSpeed = 4;
			falling.FX = Stage.Prefab(Game.Obj("WarningFX", null));
			column = Piece("EnergyColumn", root, 6, 0, 1, typeof(Animator), typeof(EnergyColumn));
			column.GetComponent<EnergyColumn>().duration = 1;
			ray = Game.Obj("DeathRay", root, typeof(Enemy.DeathRay), typeof(DeathRayActor));
			foreach (string part in new[] { "Point", "Body", "Butt" }) Piece(part, ray.transform, 0, 0, 0.5f);
			Enemy.DeathRay r = ray.GetComponent<Enemy.DeathRay>();
			r.father = Stage.Knight.gameObject;
			r.duration = 1;
			r.speed = 4;
			// Two ray stages of 0.2 s each, with the ray's speed at 4 and its duration at 1 s.
			for (int i = 0; i < 2; i++) r.stages.Add(new Enemy.DeathRay.RayStage { point = Engine.BlankSprite("Point"), body = Engine.BlankSprite("Body"), duration = 0.2f });
			ray.GetComponent<DeathRayActor>().SFXName = "Ray_Loop";
			Piece("LightningBarrier", root, -4, 0, 2, typeof(LightningBarrier)).SetActive(false);
		});
		// Unity's equality makes a destroyed object compare equal to null, and the trap's removal
		// happens during Build, before any frame is stepped.
		Assert.True(blades == null);
		Engine.StepSeconds(1.1f);
		Assert.True(spikes.GetComponent<Animator>().GetBool("Up"));
		float turned = orb.transform.eulerAngles.z;
		// About 99 degrees after 1.1 s at 90 per second; folding angles over 180 accepts either
		// turning direction.
		Assert.InRange(turned > 180 ? 360 - turned : turned, 95f, 105f);
		Assert.InRange(block.transform.position.y, 1.5f, 2.5f);
		Assert.NotNull(GameObject.Find("WarningFX(Clone)"));
		// At speed 4 the ray's point has moved about 4 units in 1.1 s, inside 3.5 to 4.5.
		Assert.InRange(ray.transform.Find("Point").localPosition.x, 3.5f, 4.5f);
		Engine.StepSeconds(1f);
		Assert.True(spikes.GetComponent<Animator>().GetBool("Down"));
		// After about 2.1 s the ray, whose duration is 1, has destroyed itself.
		Assert.True(ray == null);
		column.SendMessage("OnColumnAnimationEnd");
		Assert.True(column.GetComponent<Animator>().GetBool("Finish"));
		Assert.False(column.GetComponent<Collider2D>().enabled);

		Stage.Ready();
		Vector3 start = knight.transform.position;
		// The barrier stays inactive until it is placed on the knight; enabling it then takes
		// input away for the push.
		Stage.Root.transform.Find("LightningBarrier").position = start;
		Stage.Root.transform.Find("LightningBarrier").gameObject.SetActive(true);
		Engine.Step(2);
		Assert.False(knight.inputEnabled);
		Engine.StepSeconds(0.4f);
		// After 0.4 s the knight is 1.5 units lower and has his input back.
		Assert.Equal(start.y - 1.5f, knight.transform.position.y, 2);
		Assert.True(knight.inputEnabled);
	}

	/// <summary>
	/// Each piece is opened by its own event: the desert gate only after OpenDesertGates, the final
	/// door on entering its node, the future circuit on its death, and the boss-room entrance on
	/// destroy.
	/// </summary>
	[Fact]
	public void J29_GatesAndDoorsOpenTheirNodesOnTheirEvents()
	{
		Game.Fresh();
		Node desertNode = null, otherNode = null, finalNode = null, futureNode = null;
		GameObject gate = null, finalDoor = null, circuitDoor = null, entrance = null;
		Stage.Build(root => {
			desertNode = Node(root, "DesertNode", 0);
			otherNode = Node(root, "OtherNode", 20);
			finalNode = Node(root, "FinalNode", 40);
			futureNode = Node(root, "FutureNode", 60);
			gate = Piece("DesertGate", root, 2, 0, 1, typeof(Animator), typeof(DesertGate));
			DesertGate g = gate.GetComponent<DesertGate>();
			g.node = desertNode;
			g.otherNode = otherNode;
			g.mainCamera = Stage.Camera;
			finalDoor = Piece("FinalStageDoor", root, 3, 0, 1, typeof(Animator), typeof(FinalStageDoor));
			finalDoor.GetComponent<FinalStageDoor>().node = finalNode;
			finalDoor.GetComponent<FinalStageDoor>().mainCamera = Stage.Camera;
			circuitDoor = Game.Obj("HoloDoor", root, typeof(Animator));
			FutureCircuit circuit = Piece("FutureCircuit", root, 4, 0, 1, typeof(FutureCircuit)).GetComponent<FutureCircuit>();
			circuit.node = futureNode.gameObject;
			circuit.door = circuitDoor;
			circuit.explosionFX = Stage.Prefab(Game.Obj("Explosion", null));
			entrance = Game.Obj("BossRoomEntrance", root, typeof(BossRoomEntrance));
		});
		Stage.Ready();
		Stage.Root.BroadcastMessage("OnBCEnterNode", desertNode);
		// Entering the desert node before OpenDesertGates leaves it closed to the right.
		Assert.False(desertNode.canGoRight);
		Stage.Root.BroadcastMessage("OpenDesertGates");
		Stage.Root.BroadcastMessage("OnBCEnterNode", desertNode);
		// On the next entry, after the event, the gate opens both linked nodes toward each other
		// and makes the node wait for an event.
		Assert.True(desertNode.canGoRight && otherNode.canGoLeft && desertNode.waitForEvent);
		Assert.True(gate.GetComponent<Animator>().GetBool("Open"));
		gate.SendMessage("OnOpenAnimationEnd");

		Stage.Root.BroadcastMessage("OnBCEnterNode", finalNode);
		Assert.True(finalDoor.GetComponent<Animator>().GetBool("Open") && finalNode.waitForEvent);
		// The gate event starts the camera shake and the later OnOpenAnimationEvent stops it; one
		// frame is stepped before the shake is checked.
		finalDoor.SendMessage("OnOpenGateAnimationEvent");
		Assert.True(Stage.Camera.isShaking);
		finalDoor.SendMessage("OnOpenAnimationEvent");
		Engine.Step(1);
		Assert.False(Stage.Camera.isShaking);

		Stage.Root.transform.Find("FutureCircuit").SendMessage("OnDeath");
		Assert.True(futureNode.canGoRight);
		Assert.True(circuitDoor.GetComponent<Animator>().GetBool("Death"));
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
		entrance.SendMessage("destroy");
		Engine.Step(1);
		// Unity destroys the object at the end of the frame, so the check needs the step above.
		Assert.True(entrance == null);
	}

	/// <summary>
	/// Meets each cameo in its own way (contact, a shot, direct messages, kills) and checks the
	/// money paid, the compendium, the EnemyKills counts and the cameo collection.
	/// </summary>
	[Fact]
	public void J30_CameosPayTheFriendlyBountyAndEnterTheCompendium()
	{
		Game.Fresh();
		GameObject aritana = null, eyas = null, beevs = null, ranger = null, shovel = null;
		Enemy.Enemy eyasBlock = null, beevsMount = null;
		GryphonKnight.GryphonKnight knight = Stage.Build(root => {
			aritana = Piece("Aritana", root, 4, 3, 1, typeof(Animator), typeof(Rigidbody2D), typeof(Aritana));
			eyas = Piece("Eyas", root, 2, 3, 1, typeof(Animator), typeof(Eyas));
			eyas.GetComponent<Eyas>().FX = Stage.Prefab(Game.Obj("EyasFX", null));
			eyasBlock = Piece("EyasBlock", eyas.transform, 2, 3.5f, 0.5f, typeof(Enemy.Enemy), typeof(EyasBlock)).GetComponent<Enemy.Enemy>();
			beevs = Piece("Beevs", root, 0, -3, 1, typeof(Animator), typeof(Beevs));
			beevsMount = Piece("BeevsMount", root, 0, -2.5f, 0.5f, typeof(Enemy.Enemy), typeof(BeevsMount)).GetComponent<Enemy.Enemy>();
			beevsMount.GetComponent<BeevsMount>().beevs = beevs;
			ranger = Piece("RocketRanger", root, -2, 3, 1, typeof(Animator), typeof(Rigidbody2D), typeof(RocketRanger));
			Piece("Oniken", root, 4, 0, 1, typeof(Animator), typeof(Oniken));
			shovel = Piece("ShovelKnight", root, -6, 3, 1, typeof(Animator), typeof(ShovelKnight));
		});
		Stage.Ready();
		// Placing the Shovel Knight piece on the knight sets its GemGet bool, and after 3 seconds
		// the knight has 200 money.
		shovel.transform.position = knight.transform.position;
		Engine.StepSeconds(3f);
		Assert.True(aritana.GetComponent<Animator>().GetBool("Run"));
		Assert.True(shovel.GetComponent<Animator>().GetBool("GemGet"));
		Assert.Equal(200, knight.money);

		Stage.Press("Shoot");
		Stage.ShotClip();
		Engine.StepSeconds(1f);
		Assert.True(Stage.Root.transform.Find("Oniken").GetComponent<Animator>().GetBool("Activate"));
		ranger.SendMessage("rocketRangerReleased");
		eyasBlock.takeDamage(1, knight.gameObject);
		Assert.True(eyas.GetComponent<Animator>().GetBool("Fall"));
		eyas.SendMessage("OnBlockFallAnimation");
		beevsMount.takeDamage(1, knight.gameObject);
		Assert.True(beevs.GetComponent<Animator>().GetBool("Release"));
		// The shot at Oniken, the ranger's release, the Eyas block and the Beevs mount together
		// bring the money from 200 to 650.
		Assert.Equal(650, knight.money);

		foreach (string found in new[] { "AritanaFound", "ShovelKnightFound", "OnikenFound", "RocketRangerFound" })
		{
			Assert.Contains(found, GameState.GetStringArray("Compendium"));
			Assert.Contains(found + ":1", GameState.GetStringArray("EnemyKills"));
		}
		// Eyas and Beevs are in the cameo collection even though the loop above does not check
		// them in Compendium or EnemyKills.
		List<string> cameos = new List<string>(GameState.GetStringArray(Achievement.COLLECTIONS + AchievementConstants.ST_FIND_ALL_CAMEOS));
		foreach (string cameo in new[] { "Aritana", "ShovelKnight", "Oniken", "RocketRanger", "Eyas", "Beevs" }) Assert.Contains(cameo, cameos);
	}

	/// <summary>
	/// Checks that the cage eye frees both prisoners and counts the slave as found, that they move
	/// off, and that the chest and the emperor react to their messages.
	/// </summary>
	[Fact]
	public void J30_PrisonersWalkOffWhenTheirCageOpensAndTheEmperorIsReleased()
	{
		Game.Fresh();
		GameObject slave = null, ptero = null, emperor = null;
		Enemy.Enemy cage = null, chest = null;
		Stage.Build(root => {
			cage = Eye(root, "OnBCCageOpen", 0, 2);
			slave = Piece("Slave", root, 6, -3, 1, typeof(Animator), typeof(Rigidbody2D), typeof(Slave));
			slave.GetComponent<Slave>().speed = 6;
			slave.GetComponent<Slave>().id = "SlaveFound";
			ptero = Piece("SlavePterodactyl", root, 2, -3, 1, typeof(Animator), typeof(Rigidbody2D), typeof(SlavePterodactyl));
			ptero.GetComponent<SlavePterodactyl>().speed = 2;
			chest = Piece("Chest", root, -2, 2, 1, typeof(Enemy.Enemy), typeof(Chest)).GetComponent<Enemy.Enemy>();
			emperor = Piece("Emperor", root, 0, 0, 1, typeof(Animator), typeof(Emperor));
		});
		// Two frames are stepped without Ready; starting the pieces is enough here, because the
		// knight never has to move.
		Engine.Step(2);
		cage.takeDamage(1, Stage.Knight.gameObject);
		Assert.True(slave.GetComponent<Animator>().GetBool("Freedom"));
		Assert.True(ptero.GetComponent<Animator>().GetBool("Freedom"));
		Assert.Contains("SlaveFound", GameState.GetStringArray("Compendium"));
		Assert.Contains("SlaveFound:1", GameState.GetStringArray("EnemyKills"));
		Engine.StepSeconds(1f);
		// At speed 6 the slave, starting at x 6, is near 0 after one second.
		Assert.InRange(slave.transform.position.x, -0.5f, 0.5f);
		Assert.True(ptero.transform.position.y > -2);
		Engine.StepSeconds(3f);
		// Three seconds later the slave has removed itself.
		Assert.True(slave == null);

		chest.takeDamage(1, Stage.Knight.gameObject);
		// The chest's open sound shows up in Engine.log.
		Assert.Contains(Engine.log, line => line.Contains("TreasureChest_Open"));
		emperor.SendMessage("emperorReleased");
		Assert.True(emperor.GetComponent<Animator>().GetBool("Release"));
	}

	/// <summary>
	/// Rows: blue saved before, then green solved now; green saved, then blue broadcast now; both
	/// saved, so the door opens at once; nothing saved, then both solved now. In every row the door
	/// ends open, with both lamps lit, and green saved.
	/// </summary>
	[Theory]
	[InlineData("shotPuzzleSolved", true, false, false)]
	[InlineData("completeGreenSide", false, true, false)]
	[InlineData("shotPuzzleSolved,completeGreenSide", false, false, true)]
	[InlineData("", true, true, false)]
	public void TowerBossDoorOpensOnceBothSidesAreSolvedWhicheverVisitSolvedThem(string solvedBefore, bool greenNow, bool blueNow, bool openAtOnce)
	{
		Game.Fresh();
		// A comma-separated row seeds more than one parameter.
		if (solvedBefore != "") GameState.SetStringArray("StageParameters", solvedBefore.Split(','));
		Node node = null;
		GameObject door = null;
		Enemy.Enemy eye = null;
		Stage.Build(root => {
			node = Node(root, "BossNode", 0);
			door = TowerDoor(root, node);
			eye = Eye(root, "completeGreenSide", 0, 3);
		});
		Engine.Step(1);
		// The door opens on its own after one frame only when both sides were saved before.
		Assert.Equal(openAtOnce, door.GetComponent<Animator>().GetBool("Open"));
		if (greenNow) eye.takeDamage(1, Stage.Knight.gameObject);
		if (blueNow) Stage.Root.BroadcastMessage("completeBlueSide");
		// When the sides are solved during this visit, entering the node is what opens the door
		// and makes up the main way.
		Stage.Root.BroadcastMessage("OnBCEnterNode", node);
		Assert.True(door.GetComponent<Animator>().GetBool("Open"));
		Assert.True(node.canGoUp && node.upIsMain);
		Assert.True(door.transform.Find("GreenComplete").GetComponent<Renderer>().enabled);
		Assert.True(door.transform.Find("BlueComplete").GetComponent<Renderer>().enabled);
		Assert.Contains("completeGreenSide", GameState.GetStringArray("StageParameters"));
	}

	/// <summary>
	/// Checks the orb's rotate loop and its fade on death, and the barrier's loop giving way to its
	/// exit sound.
	/// </summary>
	[Fact]
	public void PiecesPlayLoopFadeAndStopTheirSounds()
	{
		Game.Fresh();
		GameObject orb = null, barrier = null;
		Stage.Build(root => {
			orb = Piece("RotatingTrap", root, 2, 2, 1, typeof(RotatingTrap));
			barrier = Piece("LightningBarrier", root, 4, 2, 1, typeof(LightningBarrier));
		});
		Engine.StepSeconds(2f);
		AudioSource loop = Sound("Dragon_OrbRotate");
		Assert.True(loop.loop && loop.isPlaying);
		// The orb's loop runs on Root at full volume.
		Assert.Equal(1f, loop.volume);

		orb.SendMessage("OnDeath");
		Engine.StepSeconds(0.15f);
		// About halfway through the fade 0.15 s after OnDeath, while the destroyed sound is
		// already playing.
		Assert.InRange(loop.volume, 0.4f, 0.6f);
		Assert.NotNull(Sound("Dragon_OrbDestroyed"));
		Engine.StepSeconds(0.2f);
		// By 0.35 s the rotate loop's source is gone from Root, and the destroyed sound's source
		// is gone a second later.
		Assert.Null(Sound("Dragon_OrbRotate"));
		Engine.StepSeconds(1f);
		Assert.Null(Sound("Dragon_OrbDestroyed"));

		// The loop starts only after the enter animation's end event, and the ended event swaps it
		// for the exit sound within one frame.
		barrier.SendMessage("OnLingtningBarrierEnterAnimationEnd");
		Engine.StepSeconds(2f);
		Assert.True(Sound("Eugenia_BarrierLoop").isPlaying);
		barrier.SendMessage("OnLightiningBarrierEnded");
		Engine.Step(1);
		Assert.Null(Sound("Eugenia_BarrierLoop"));
		Assert.NotNull(Sound("Eugenia_BarrierOut"));
	}

	// The root's sound source playing that clip, or null.
	private static AudioSource Sound(string clip)
	{
		// Returns the first source on Root whose clip has that name; null means no source on Root
		// holds that clip.
		foreach (AudioSource source in Stage.Root.GetComponents<AudioSource>()) if (source.clip.name == clip) return source;
		return null;
	}

	// A sprite at (x, y) with a square trigger collider of that size (none if 0) and the given behaviours.
	private static GameObject Piece(string name, Transform parent, float x, float y, float size, params Type[] types)
	{
		// The position is set in world space, even though the object has a parent.
		GameObject go = Stage.Sprite(name, parent);
		go.transform.position = new Vector3(x, y, 0);
		if (size > 0) go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	// A node at x with the children its Start reads; no collider, so only what the test sends reaches it.
	private static Node Node(Transform root, string name, float x)
	{
		Node node = Game.Obj(name, root).AddComponent<Node>();
		node.transform.position = new Vector3(x, 0, 0);
		node.enemiesToKill = new List<GameObject>();
		foreach (string group in new[] { "Spawners", "FacultativeSpawners", "Enemies" }) Game.Obj(group, node.transform);
		return node;
	}

	// A one-hit enemy with an EyeSwitch broadcasting message when it dies.
	private static Enemy.Enemy Eye(Transform root, string message, float x, float y)
	{
		GameObject eye = Piece("Eye" + message, root, x, y, 0.5f, typeof(Enemy.Enemy), typeof(EyeSwitch));
		eye.GetComponent<EyeSwitch>().message = message;
		return eye.GetComponent<Enemy.Enemy>();
	}

	// The tower's boss door with its two side lamps off.
	private static GameObject TowerDoor(Transform root, Node node)
	{
		GameObject door = Game.Obj("TowerBossDoor", root, typeof(Animator));
		foreach (string side in new[] { "GreenComplete", "BlueComplete" }) Stage.Sprite(side, door.transform).GetComponent<Renderer>().enabled = false;
		door.AddComponent<TowerBossDoor>().node = node;
		return door;
	}

	private static string[] Active(Transform parent)
	{
		List<string> names = new List<string>();
		// Only direct children that are active themselves are listed, and sorting makes the
		// assertion independent of child order.
		foreach (Transform child in parent) if (child.gameObject.activeSelf) names.Add(child.name);
		names.Sort();
		return names.ToArray();
	}

	private static int Count(string name)
	{
		int n = 0;
		// Counts objects by exact name, such as a prefab's "(Clone)" instances; FindObjectsOfType
		// returns only active objects.
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) if (go.name == name) n++;
		return n;
	}
}
