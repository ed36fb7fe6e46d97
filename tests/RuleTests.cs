// The rules, branches and error paths that the jobs rest on, related cases grouped.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives one rule from the seeded launch; counts below are in 0.02 s frames.
/// </summary>
public class RuleTests {
	[Fact]
	public void MenuPagesLeadBackByBackReturnOrEscapeAndQuitEndsTheRun() {
		Scene scene = Game.Launch();
		// Each page is drawn after two frames; Back, return and escape each lead back to the main
		// menu, where timeScale stays 0, and Quit asks the application to quit.
		scene.Play("2, Instructions");
		Assert.Contains("INSTRUCTIONS", Game.Texts());
		Assert.Contains("Fly near civilians to target them. Their icon will change.", Game.Texts());
		scene.Play("2, Back");
		Assert.Contains("Credits", Game.Texts());
		scene.Play("2, Credits");
		Assert.Contains("CREDITS", Game.Texts());
		Assert.Contains("Back", Game.Texts());
		scene.Play("1, return");
		Assert.Contains("Instructions", Game.Texts());
		scene.Play("2, Credits");
		scene.Play("1, escape");
		Assert.Contains("Instructions", Game.Texts());
		Assert.Equal(0, Time.timeScale);
		scene.Play("1, Quit");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void ALostFocusPausesPlayButNotInItsFirstTenthOfASecond() {
		Scene scene = Game.Started();
		// A lost focus just after Start is ignored; the same message at 1 s pauses play until
		// Resume sets timeScale back to 1.
		scene.menus.gameObject.SendMessage("OnApplicationFocus", false);
		scene.Play("1");
		Assert.DoesNotContain("PAUSED", Game.Texts());
		scene.RunTo(1);
		scene.menus.gameObject.SendMessage("OnApplicationFocus", false);
		scene.Play("1");
		Assert.Contains("PAUSED", Game.Texts());
		Assert.Equal(0, Time.timeScale);
		scene.Play("1, Resume");
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void QuickDestroyNeedsQHeldWhileLGoesDown() {
		Scene scene = Game.Started();
		// L and Q in separate frames give no alarm and no pick.
		scene.Play("5, l");
		scene.Play("5, q");
		Assert.DoesNotContain("Alarm", AudioSource.played);
		Assert.Null(Game.Attacked());
	}

	[Fact]
	public void BuildingsWithNobodyLeftArePickedLast() {
		Scene scene = Game.Started();
		Building kept = Engine.All<Building>().Last(b => b.HasSurvivors());
		// A hit at 10, above the lethal speed, kills everyone not near the kept building, leaving
		// it the only one with survivors, so the forced pick must choose it.
		foreach (Person p in Game.People())
			if (!kept.IsNear(p.transform.position.x, p.transform.position.z))
				Game.Hit(p, 10);
		Assert.Single(Engine.All<Building>(), b => b.HasSurvivors());
		scene.Play("1, q, l");
		scene.Play("1");
		Assert.Same(kept, Game.Attacked());
	}

	[Fact]
	public void PicksComeEvery23Then21Then19Seconds() {
		Scene scene = Game.Started();
		float last = 0;
		// The first gap counts from time 0; each is checked to the nearest second, and 1300
		// frames, 26 s, cover the longest.
		foreach (float gap in new[] { 4, 23, 21, 19 }) {
			Assert.True(scene.Until(() => AudioSource.played.Contains("Alarm"), 1300));
			Assert.Equal(gap, Time.time - last, 0);
			last = Time.time;
		}
	}

	[Fact]
	public void FootprintsCountWithAThreeMetreMarginUntilTheirDebrisMayFreeze() {
		Scene scene = Game.Started();
		scene.Play("1, q, l");
		scene.Play("1");
		Building b = Game.Attacked();
		Vector3[] corners = b.GetComponent<MeshFilter>().mesh.vertices;
		float minX = corners.Min(v => v.x), maxX = corners.Max(v => v.x), z = corners.Average(v => v.z);
		// A point 2.99 m past either end of the footprint in x is near, 3 m is not.
		Assert.True(b.IsNear(minX - 2.99f, z));
		Assert.False(b.IsNear(minX - 3, z));
		Assert.True(b.IsNear(maxX + 2.99f, z));
		Assert.False(b.IsNear(maxX + 3, z));
		Assert.True(scene.Until(() => !b.deathBeam.enabled, 1000));
		// After the beam goes the footprint still counts for 240 frames, 4.8 s, and no longer
		// after 260, 5.2 s.
		scene.Play("240");
		Assert.True(b.IsNear(minX, z));
		scene.Play("20");
		Assert.False(b.IsNear(minX, z));
	}

	[Fact]
	public void DebrisSoundsOnHitsFasterThan15AndFreezesOnlyOutsideStandingBuildings() {
		Scene scene = Game.Started();
		scene.Play("1, q, l");
		Assert.True(scene.Until(() => AudioSource.played.Any(c => c.StartsWith("Explosion")), 300));
		scene.Play("1");
		GoStaticWhenStationary piece = Engine.All<GoStaticWhenStationary>()[0];
		// A hit at 15 plays no Hit sound and one at 16 does, so the speed must exceed 15.
		Game.Hit(piece, 15);
		Assert.DoesNotContain(AudioSource.played, c => c.StartsWith("Hit"));
		Game.Hit(piece, 16);
		Assert.Contains(AudioSource.played, c => c.StartsWith("Hit"));

		// By 20 s some pieces have lost their rigidbody; those still moving all lie inside a
		// building by isInsideABuilding, and those without one all outside.
		scene.RunTo(20);
		var pieces = Engine.All<GoStaticWhenStationary>();
		Assert.Contains(pieces, g => g.rigidbody == null);
		Assert.All(pieces.Where(g => g.rigidbody != null),
			g => Assert.True(scene.city.isInsideABuilding(g.transform.position.x, g.transform.position.z)));
		Assert.All(pieces.Where(g => g.rigidbody == null),
			g => Assert.False(scene.city.isInsideABuilding(g.transform.position.x, g.transform.position.z)));
	}

	[Fact]
	public void AHardLandingLocksTheControlsFor3Point5SecondsAndASoftOneDoesNot() {
		Scene scene = Game.Started();
		Transform ship = scene.ship.transform;
		// A hit at 14 leaves the controls working, so forward input still moves the ship.
		Game.Hit(scene.ship, 14);
		scene.Play("10, Vertical=1");
		Assert.True(ship.position.z > 0.5f);

		// Holding Down until the ship reaches height 0, within 300 frames, gives a hard landing
		// that prints a collision line and damages the ship.
		string output = Game.Output(() => scene.Until(() => ship.position.y == 0, 300, ", Down"));
		Assert.Contains("Collision ", output);
		Assert.True(scene.ship.IsDamaged());
		float z = ship.position.z;
		// For 170 frames, 3.4 s, forward input moves nothing; 20 more reach 3.8 s, past the 3.5 s
		// lock, and the ship moves again.
		scene.Play("170, Vertical=1");
		Assert.Equal(z, ship.position.z, 1);
		scene.Play("20, Vertical=1");
		Assert.False(scene.ship.IsDamaged());
		Assert.True(ship.position.z > z + 0.5f);
	}

	[Fact]
	public void APersonHitFasterThan5DiesOnceAndTheLastOneEndsTheGameWithTheTitleFadingIn() {
		Scene scene = Game.Started();
		scene.RunTo(7.1f);
		Person first = Game.People()[0];
		// A hit at 5 leaves the person alive and one at 6 kills them; a further hit only logs a
		// message.
		Game.Hit(first, 5);
		Assert.True(first.IsActive());
		Game.Hit(first, 6);
		Assert.False(first.IsActive());
		Assert.Contains("Person tried to die twice?", Game.Output(() => Game.Hit(first, 6)));
		scene.Play("1");
		Assert.Contains("Lost: 1", Game.Texts());
		// RunTo(7.1f) is past the title's fade, so no title shows until the end.
		Assert.Null(Game.Title());

		foreach (Person p in Game.People())
			if (p.IsActive())
				Game.Hit(p, 6);
		// Killing every active person ends the game, and 75 frames, 1.5 s, later the title is back
		// at about half alpha.
		Assert.True(scene.ship.IsGameOver());
		scene.Play("75");
		Assert.Equal(0.5, Game.Title().color.a, 1);
		Assert.Contains("Remaining: 0", Game.Texts());
	}

	[Fact]
	public void RescueNeedsALockAndSavesEveryLockedPersonWithOneTeleportSound() {
		Scene scene = Game.Started();
		scene.RunTo(1);
		scene.Play("1, Rescue");
		Assert.DoesNotContain(Game.People(), p => p.WasSaved());

		var pair = Game.People().SelectMany(a => Game.People(), (a, b) => new[] { a, b })
			.First(ab => ab[0] != ab[1] && Vector3.Distance(ab[0].transform.position, ab[1].transform.position) < 20);
		// Two people under 20 m apart put the midpoint under 10 m from each, so both lock on.
		scene.ship.transform.position = (pair[0].transform.position + pair[1].transform.position) * 0.5f;
		scene.Play("1");
		Assert.Equal(2, Game.Icons("personIconReady").Count);
		scene.Play("1, Rescue");
		Assert.True(pair.All(p => p.WasSaved()));
		// One Rescue saves both and plays Teleport once.
		Assert.Single(AudioSource.played, "Teleport");
	}

	[Fact]
	public void IconsShowTheLostForSevenSecondsAndEveryoneAfterTheEnd() {
		Scene scene = Game.Started();
		scene.RunTo(1);
		Person saved = Game.People()[0];
		Game.Near(scene, saved);
		scene.Play("1");
		// In play a saved person gets no icon; a killed one's lost icon still shows 345 frames
		// later and is gone after 355, about 7 s.
		scene.Play("1, Rescue");
		scene.Play("1");
		Assert.Empty(Game.Icons("PersonIconSaved"));
		Game.Hit(Game.People()[1], 6);
		scene.Play("1");
		Assert.Single(Game.Icons("PersonIconLost"));
		scene.Play("345");
		Assert.Single(Game.Icons("PersonIconLost"));
		scene.Play("10");
		Assert.Empty(Game.Icons("PersonIconLost"));

		foreach (Person p in Game.People())
			if (p.IsActive())
				Game.Hit(p, 6);
		// After everyone is gone, the saved icon shows and every other person gets a lost icon.
		scene.Play("1");
		Assert.Single(Game.Icons("PersonIconSaved"));
		Assert.Equal(Game.People().Count - 1, Game.Icons("PersonIconLost").Count);
	}
}
