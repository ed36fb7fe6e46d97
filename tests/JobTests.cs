// One short test a job of the game, played through the example's scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test begins with Game.Launch or Game.Started, which reset the scripts' statics and seed
/// Random with 1; the leading number of a Play string counts frames, and RunTo turns a target time
/// into 0.02 s frames, so RunTo(2.9f) from 0.04 s plays 143 frames.
/// </summary>
public class JobTests {
	[Fact]
	public void MenusShowAtLaunchStartPlaysTheTitleFadesAndEscapePauses() {
		Scene scene = Game.Launch();
		Assert.NotNull(Game.Title());
		// Distinct keeps first-seen order, so this also checks that the title is drawn first and
		// the four buttons follow in this order.
		Assert.Equal(new[] { Game.Title().text, "Start", "Instructions", "Credits", "Quit" }, Game.Texts().Distinct());
		float launched = Time.time;
		// Ten frames on the menu leave Time.time where it was, so game time stands still until
		// Start is clicked.
		scene.Play("10");
		Assert.Equal(launched, Time.time);

		scene.Play("1, Start");
		scene.RunTo(2.9f);
		// Alpha 1 at 2.9 s, about 0.5 to one decimal at 4.5 s and no title at 6.1 s fit a fade
		// from the 3 s that Launch gives splashTitleFullTime to about 6 s.
		Assert.Equal(1, Game.Title().color.a);
		scene.RunTo(4.5f);
		Assert.Equal(0.5, Game.Title().color.a, 1);
		scene.RunTo(6.1f);
		Assert.Null(Game.Title());

		// Escape in play brings up the pause page, and as on the menu ten more frames do not move
		// Time.time.
		scene.Play("1, escape");
		Assert.Contains("PAUSED", Game.Texts());
		Assert.Contains("Resume", Game.Texts());
		float paused = Time.time;
		scene.Play("10");
		Assert.Equal(paused, Time.time);
	}

	[Fact]
	public void CityIsAGridOfCombinedCubeMeshesWithEveryPersonRemaining() {
		Scene scene = null;
		// The building and cube counts are printed while the city is built, so the output is
		// captured around Game.Launch itself.
		string output = Game.Output(() => scene = Game.Launch());
		var buildings = Engine.All<Building>();
		Assert.Equal(Regex.Match(output, @"building count: (\d+)").Groups[1].Value, buildings.Count.ToString());
		var cubes = Regex.Matches(output, @"Building has (\d+) cubes\.").Select(m => int.Parse(m.Groups[1].Value));
		// A cube has 8 vertices, so a log line of 5 cubes means a combined mesh of 40; the log
		// order must also match the order of Engine.All.
		Assert.Equal(cubes, buildings.Select(b => b.GetComponent<MeshFilter>().mesh.vertices.Length / 8));
		Assert.All(buildings, b => Assert.True(b.GetComponent<MeshRenderer>().enabled));
		// People stand on a ledge: a whole number of 4 m levels, plus half a person.
		Assert.All(Game.People(), p => Assert.Equal(Math.Round((p.transform.position.y - 0.95) / 4), (p.transform.position.y - 0.95) / 4, 3));

		// By 5.5 s the HUD, which fades in from 5 s, is drawn, and Remaining equals all the
		// people, as nobody is lost or saved yet.
		scene.Play("1, Start");
		scene.RunTo(5.5f);
		Assert.Contains("Remaining: " + Game.People().Count, Game.Texts());
	}

	[Fact]
	public void APickedBuildingIsBeamedFor17SecondsThenExplodesIntoDebris() {
		// At 3.9 s nothing is picked; the alarm marks the pick, whose beam shows one frame later,
		// and Attacked's SingleOrDefault throws if two buildings are beamed at once.
		Scene scene = Game.Started();
		scene.RunTo(3.9f);
		Assert.Null(Game.Attacked());
		Assert.True(scene.Until(() => AudioSource.played.Contains("Alarm")));
		scene.Play("1");
		Building target = Game.Attacked();
		float attacked = Time.time;
		Assert.True(target.HasSurvivors());
		Assert.Contains(Game.People(), p => p.AtRisk());
		Assert.Equal(1, target.beamSoundSource.pitch);
		scene.RunTo(attacked + 16.9f);
		Assert.Equal(1.2f, target.beamSoundSource.pitch);
		int cubes = target.GetComponent<MeshFilter>().mesh.vertices.Length / 8;

		Assert.True(scene.Until(() => AudioSource.played.Any(c => c.StartsWith("Explosion"))));
		// The explosion must come 17 s after the pick, with one 0.02 s frame allowed per five
		// whole cubes plus 0.1 s: 42 cubes give 8 frames, a window of 17 to 17.26 s.
		Assert.InRange(Time.time - attacked, 17, 17 + cubes / 5 * 0.02f + 0.1f);
		// At the explosion the building's own mesh is hidden and one GoStaticWhenStationary piece
		// exists per cube.
		Assert.False(target.GetComponent<MeshRenderer>().enabled);
		Assert.Equal(cubes, Engine.All<GoStaticWhenStationary>().Count);
		// The beam goes 3 s after the last of the explosions, 0.2 s apart.
		float exploded = Time.time;
		// 250 frames are 5 s, enough for the 3 to 4.3 s window checked next.
		Assert.True(scene.Until(() => !target.deathBeam.enabled, 250));
		Assert.InRange(Time.time - exploded, 3, 4.3f);

		// The next pick comes 23 s after the first.
		scene.RunTo(attacked + 22.9f);
		Assert.Null(Game.Attacked());
		Assert.True(scene.Until(() => Game.Attacked() != null, 10));
	}

	[Fact]
	public void HoldingQAndPressingLPicksABuildingWithAHalfSecondFuse() {
		Scene scene = Game.Started();
		// Q held and L pressed in one frame sound the alarm at once, ahead of the timed pick.
		scene.Play("1, q, l");
		Assert.Contains("Alarm", AudioSource.played);
		scene.Play("1");
		Building target = Game.Attacked();
		Assert.NotNull(target);
		// Twenty-five frames are 0.5 s, after which the target's remaining life is below zero; the
		// explosion must then follow within 300 frames, 6 s.
		scene.Play("25");
		Assert.True(target.LifeTimeRemaining() < 0);
		Assert.True(scene.Until(() => AudioSource.played.Any(c => c.StartsWith("Explosion")), 300));
	}

	[Fact]
	public void DebrisFallsWithHitSoundsThenFreezesIntoRubbleMeshes() {
		Scene scene = Game.Started();
		scene.Play("1, q, l");
		string output = Game.Output(() => scene.RunTo(30));
		Assert.Contains(AudioSource.played, c => c.StartsWith("Hit"));
		Assert.Contains("Rubble mesh number 1", output);
		// Single fails unless exactly one object is named rubble, so the frozen debris has been
		// merged into one mesh of whole 8-vertex cubes, 101 to 500 of them, every vertex within
		// 2.01 in height.
		MeshFilter rubble = Engine.All<MeshFilter>().Single(f => f.gameObject.name == "rubble");
		Assert.True(rubble.GetComponent<MeshRenderer>().enabled);
		Assert.Equal(0, rubble.mesh.vertices.Length % 8);
		Assert.InRange(rubble.mesh.vertices.Length / 8, 101, 500);
		Assert.All(rubble.mesh.vertices, v => Assert.InRange(v.y, -2.01f, 2.01f));
	}

	[Fact]
	public void ShipFliesAlongTheLookHoldsItsHeightAndTurnsToTheLookYaw() {
		Scene scene = Game.Started();
		Transform ship = scene.ship.transform;
		scene.Play("10");
		Vector3 start = ship.position;
		scene.Play("50, Vertical=1");
		// Fifty frames of forward input carry the ship over 5 m along z, x kept to one decimal,
		// while the engine sound and the engines' particle size rise.
		Assert.True(ship.position.z - start.z > 5);
		Assert.Equal(start.x, ship.position.x, 1);
		Assert.True(scene.ship.engineSound.volume > 0.1f);
		// GetComponentInChildren finds the first emitter on the engine or below it, and
		// GetComponent then reads the emitter on that object.
		Assert.True(scene.ship.engines[0].GetComponentInChildren(typeof(ParticleEmitter)).GetComponent<ParticleEmitter>().maxSize > 0.41f);
		scene.Play("50, Up");
		Assert.True(ship.position.y - start.y > 5);
		// After 300 idle frames, 6 s, the height is read, and 150 more frames must hold it to one
		// decimal.
		scene.Play("300");
		float held = ship.position.y;
		scene.Play("150");
		Assert.Equal(held, ship.position.y, 1);

		// Mouse X at 1 for 6 frames turns the look 90 degrees, 15 per unit per frame, as in the
		// look test where 2 frames at 2 give 60; 100 frames then let the ship take that yaw, so
		// forward input moves it along x.
		scene.Play("6, Mouse X=1");
		scene.Play("100");
		Assert.Equal(90, ship.eulerAngles.y, 0);
		Vector3 before = ship.position;
		scene.Play("50, Vertical=1");
		Assert.True(ship.position.x - before.x > 5);
	}

	[Fact]
	public void MouseTurnsTheLookOnlyInPlayAfterATenthOfASecondWithPitchWithin60() {
		Scene scene = Game.Launch();
		Transform look = scene.look.transform;
		// On the menu, ten frames of mouse movement turn nothing.
		scene.Play("10, Mouse X=2");
		Assert.Equal(0, look.eulerAngles.y);
		scene.Play("1, Start");
		// Just after Start four frames of mouse movement are still ignored; the next two, at 2
		// units a frame, turn the yaw 60 degrees.
		scene.Play("4, Mouse X=2");
		Assert.Equal(0, look.eulerAngles.y);
		scene.Play("2, Mouse X=2");
		Assert.Equal(60, look.eulerAngles.y, 2);
		// Ten frames of Mouse Y end at the 60-degree pitch limit, which eulerAngles reports as
		// 300, that is minus 60.
		scene.Play("10, Mouse Y=1");
		Assert.Equal(300, look.eulerAngles.x, 2);
	}

	[Fact]
	public void CameraKeepsSevenBehindAlongTheLookEasingDownFromTenAbove() {
		Scene scene = Game.Launch();
		Transform ship = scene.ship.transform, camera = scene.camera.transform;
		// At launch the camera sits 9 to 10 m above the ship and 7 m behind it along z.
		Assert.InRange(camera.position.y - ship.position.y, 9, 10);
		Assert.Equal(ship.position.z - 7, camera.position.z, 3);
		scene.Play("1, Start");
		scene.Play("3, Mouse X=6");
		// By 12 s the camera has eased to 0.6 m above the ship and 7 m behind it along the look's
		// forward direction, whatever yaw the mouse left.
		scene.RunTo(12);
		Vector3 behind = ship.position - scene.look.transform.forward * 7;
		Assert.Equal(0.6f, camera.position.y - ship.position.y, 2);
		Assert.Equal(behind.x, camera.position.x, 1);
		Assert.Equal(behind.z, camera.position.z, 1);
	}

	[Fact]
	public void ANearPersonIsBeamedAndRescueSavesThemAndThoseLeftOnACollapsingBuildingFallAndDie() {
		Scene scene = Game.Started();
		scene.RunTo(1);
		Person p = Game.People()[0];
		int people = Game.People().Count;
		Game.Near(scene, p);
		// Near sets the ship 10 m from the person along z, and two frames lock on with the Blip
		// sound and the beam.
		scene.Play("2");
		Assert.Contains("Blip", AudioSource.played);
		Assert.True(p.beam.enabled);
		scene.Play("1, Rescue");
		Assert.Contains("Teleport", AudioSource.played);
		Assert.True(p.WasSaved());
		Assert.True(p.myModel == null);
		// A flying ship locks on from half as far again: 24 rather than 19.
		Person far = Game.People()[1];
		scene.ship.transform.position = far.transform.position + new Vector3(0, 0, -24);
		// The sideways velocity makes the ship count as flying for the lock distance.
		scene.ship.rigidbody.velocity = new Vector3(5, 0, 0);
		scene.Play("1");
		Assert.True(far.beam.enabled);

		scene.Play("1, q, l");
		scene.Play("1");
		// One frame after the forced pick, the active people at risk are those on the target; the
		// rest are recorded with their positions to check that they never move.
		List<Person> left = Game.People().FindAll(q => q.IsActive() && q.AtRisk());
		Dictionary<Person, Vector3> standing = Game.People().Where(q => q.IsActive() && !q.AtRisk())
			.ToDictionary(q => q, q => q.transform.position);
		Assert.NotEmpty(left);
		// 500 frames, 10 s, for everyone on the building to fall and stop being active; play then
		// goes on to at least 7 s, when the HUD is fully drawn.
		Assert.True(scene.Until(() => left.All(q => !q.IsActive()), 500));
		scene.RunTo(Math.Max(Time.time, 7));
		Assert.DoesNotContain(left, q => q.WasSaved());
		// The HUD counts the one rescue, each fallen person as lost, and the rest, the locked but
		// unrescued one included, as remaining.
		Assert.Contains("Saved: 1", Game.Texts());
		Assert.Contains("Lost: " + left.Count, Game.Texts());
		Assert.Contains("Remaining: " + (people - 1 - left.Count), Game.Texts());
		Assert.All(standing, s => Assert.Equal(s.Value, s.Key.transform.position));
		Assert.True(standing.Keys.All(q => q.IsActive()));
	}

	[Fact]
	public void HudFadesInFromFiveSecondsToSeven() {
		Scene scene = Game.Started();
		scene.RunTo(4.9f);
		// No HUD line before 5 s; Lost is about half faded in at 6.02 s and Saved fully opaque by
		// 7.1 s.
		Assert.DoesNotContain("Saved: 0", Game.Texts());
		scene.RunTo(6.02f);
		Assert.Equal(0.5, Game.Text("Lost: 0").color.a, 1);
		scene.RunTo(7.1f);
		Assert.Equal(1, Game.Text("Saved: 0").color.a);
		// Each HUD line has a black shadow one pixel down and right.
		GUI.Drawn shadow = GUI.drawn.First(d => d.text == "Saved: 0");
		Assert.Equal(new Rect(11, 11, 300, 30), shadow.rect);
		Assert.Equal(Color.black, shadow.color);
		Assert.Contains("Remaining: " + Game.People().Count, Game.Texts());
	}

	[Fact]
	public void IconsShowNormalPeopleFaintAndAtRiskOnesRedWithAShrinkingFuseBar() {
		Scene scene = Game.Started();
		Assert.NotEmpty(Game.Icons("PersonIconNormal"));
		// Normal people's icons are drawn with an alpha between 0.07 and 0.7.
		Assert.All(Game.Icons("PersonIconNormal"), i => Assert.InRange(i.color.a, 0.07f, 0.7f));
		Assert.True(scene.Until(() => Game.Attacked() != null));
		scene.Play("1");
		GUI.Drawn icon = Game.Icons("PersonIconSerious")[0];
		Assert.Equal(Color.red, icon.color);
		float bar = Game.Icons("pip")[0].rect.width;
		scene.Play("300");
		// After 300 frames, 6 s, the fuse bar has lost 6/17 of its width, so a 170-pixel bar is
		// 110 wide, checked to a whole pixel.
		Assert.Equal(bar * (1 - 6 / 17f), Game.Icons("pip")[0].rect.width, 0);
	}

	[Fact]
	public void NineShowsAndHidesTheWholeSecondsOfGameTime() {
		Scene scene = Game.Started();
		scene.RunTo(3.5f);
		// At 3.5 s plus a frame, key 9 shows the clock as whole seconds, 3, and a second press
		// clears its text.
		scene.Play("1, 9");
		Assert.Equal("3", scene.clock.text);
		scene.Play("1, 9");
		Assert.Equal("", scene.clock.text);
	}

	[Fact]
	public void ScreenshotsAreNumberedPastExistingFiles() {
		// A fresh temporary folder becomes the working directory so screenshots are written there;
		// finally restores the old one for later tests.
		string folder = Directory.CreateTempSubdirectory().FullName, before = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(folder);
		try {
			File.WriteAllText("screenshot1.png", "kept");
			Scene scene = Game.Started();
			// With screenshot1.png present, two presses write numbers 2 and 3 and leave the
			// existing file's content alone.
			scene.Play("1, Screenshot");
			scene.Play("1, Screenshot");
			Assert.Equal("kept", File.ReadAllText("screenshot1.png"));
			Assert.True(File.Exists("screenshot2.png"));
			Assert.True(File.Exists("screenshot3.png"));
		} finally {
			Directory.SetCurrentDirectory(before);
		}
	}

	[Fact]
	public void EachPersonWearsOneOfItsSkins() {
		Game.Launch();
		// Each material must be one of that person's own skins, and with seed 1 at least two
		// people must differ.
		Assert.All(Game.People(), p => Assert.Contains(p.myModel.GetComponent<Renderer>().material, p.myModel.GetComponent<RandomMaterial>().skins));
		Assert.True(Game.People().Select(p => p.myModel.GetComponent<Renderer>().material).Distinct().Count() > 1);
	}

	[Fact]
	public void EveryAnimationStateRunsAtAnimSpeed() {
		Game.Launch();
		Assert.All(Game.People(), p => Assert.All(p.myModel.GetComponent<Animation>().Cast<AnimationState>(), s => Assert.Equal(2, s.speed)));
	}
}
