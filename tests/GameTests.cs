/*
 * Each test rebuilds the scene through Host.Build and runs one frame so that the Start methods run
 * and the player, bike and thieves can be found by tag. The test then drives the game only through
 * Host.Play commands and reads the results back from tagged objects, Engine.Labels and
 * Engine.Sounds. The helpers chain these steps: Start builds and runs that first frame,
 * WalkToThief brings a thief to striking range, and Mount walks to the bike and presses E. Engine
 * is static, so each test relies on Build resetting it first.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;
using Xunit;

// Each test builds the example's scene and plays it with typed commands through the frame loop.
public class GameTests {
    /// <summary>
    /// Tag searches see only objects in the scene, so these find the spawned copies and never the
    /// originals that Build keeps outside it.
    /// </summary>
    static GameObject Player() { return GameObject.FindGameObjectWithTag("Player"); }
    static GameObject Moto() { return GameObject.FindGameObjectWithTag("Moto"); }
    static GameObject[] Thieves() { return GameObject.FindGameObjectsWithTag("Enemy"); }

    static float Distance(GameObject a, GameObject b) {
        return (a.transform.position - b.transform.position).magnitude;
    }

    static GameObject Start() {
        Host.Build();
        Host.Play("wait");
        return Player();
    }

    // Turns toward the first thief, walks until it is 8 units away and lets it close in.
    static GameObject WalkToThief() {
        var player = Start();
        var thief = Thieves()[0];
        var to = thief.transform.position - player.transform.position;
        // The yaw that turns forward (0, 0, 1) toward the thief is atan2(x, z) in degrees; a thief
        // 15 units out on both x and z needs 45.
        Host.Play("mouse " + Math.Atan2(to.x, to.z) * 180 / Math.PI);
        // The player walks 5 units a second, so this stops it 8 units short: a thief 21.2 units
        // away gives 2.64 seconds, rounded to 132 frames.
        Host.Play("w " + (to.magnitude - 8) / 5);
        // Four seconds, or 200 frames, for the thief to cover the rest; ThievesWalkUpAndStrike
        // expects it to end 1.7 to 1.8 units away.
        Host.Play("wait 4");
        return thief;
    }

    static GameObject Mount() {
        var player = Start();
        // Half a second short of that, 0.4 seconds moves the player 2 units along z, from (0, 1,
        // 0) toward the bike at (0, 1, 4); the single frame of E then mounts.
        Host.Play("w 0.4");
        Host.Play("e");
        return player;
    }

    [Fact]
    public void StartSpawnsTheSceneAndShowsTheWelcome() {
        var player = Start();
        Assert.Equal(new[] { "THE ULTIMATE", "CORN PROTECTOR", "E/ENTER TO USE MOTORCYCLE", "Made by @dorvolio for LD34 in 48h" }, Engine.Labels);
        Assert.Equal(new[] { "Welcome" }, Engine.Sounds);
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(new Vector3(0, 1, 4), Moto().transform.position);
        // Between one and four thieves, each at least 10 units from the player and from every
        // other thief.
        Assert.InRange(Thieves().Length, 1, 4);
        foreach (var thief in Thieves()) {
            Assert.All(Thieves().Where(t => t != thief).Append(player), o => Assert.True(Distance(o, thief) >= 10));
        }
    }

    [Fact]
    public void FirstKeyPressShowsTheHud() {
        Start();
        // A frame with no key pressed keeps the four welcome labels; pressing D in the next
        // command replaces them with the HUD.
        Host.Play("wait");
        Assert.Equal(4, Engine.Labels.Count);
        Host.Play("d");
        Assert.Equal(new[] { "HEALTH: 100    KILLS: 0" }, Engine.Labels);
    }

    [Fact]
    public void KeysWalkAndMouseTurnsWhileTheArmsIdle() {
        var player = Start();
        Host.Play("mouse 90");
        Host.Play("w 1");
        Host.Play("a 1");
        // After "mouse 90" the player faces +x, so W for 50 frames at 0.1 units each moves it 5
        // along x; A, its left, now points along +z and moves it 5 more there.
        Assert.Equal(5, player.transform.position.x, 2);
        Assert.Equal(5, player.transform.position.z, 2);
        Assert.True(player.GetComponentInChildren<Animation>().IsPlaying("MeleeIdle"));
    }

    [Fact]
    public void EscapeQuits() {
        Start();
        Host.Play("esc");
        Assert.True(Engine.Quit);
    }

    [Fact]
    public void KnifeHitsANearThief() {
        var thief = WalkToThief();
        // Raised so the thief's strikes cannot kill the player while it clicks.
        Player().GetComponent<PlayerMovement>().Health = 1000;
        var enemy = thief.GetComponent<Enemy>();
        // Each "click" is one frame with Fire1 pressed; clicking stops at the first frame the
        // thief's health changes, within 500 frames.
        for (int frame = 0; frame < 500 && enemy.Health == 100; frame++) Host.Play("click");
        // One knife hit is expected to take between 20 and 79 points off the thief's 100.
        Assert.InRange(enemy.Health, 21, 80);
        Assert.True(Player().GetComponentInChildren<Animation>().IsPlaying("MeleeHit"));
        Assert.True(thief.GetComponent<Animation>().IsPlaying("TookDamage"));
        Assert.True(thief.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.Contains("ThiefHit", Engine.Sounds);
    }

    [Fact]
    public void ThiefDiesAndCounts() {
        var thief = WalkToThief();
        Player().GetComponent<PlayerMovement>().Health = 10000;
        var enemy = thief.GetComponent<Enemy>();
        // Keeps clicking until the health goes below zero, for up to 2000 frames.
        for (int frame = 0; frame < 2000 && enemy.Health >= 0; frame++) Host.Play("click");
        Assert.Contains("ThiefDead", Engine.Sounds);
        // A dead thief's forward axis points straight up, to three decimals.
        Assert.Equal(1, thief.transform.TransformDirection(Vector3.forward).y, 3);
        Assert.False(thief.GetComponent<CharacterController>().enabled);
        Assert.EndsWith("KILLS: 1", Engine.Labels.Single());
        var health = enemy.Health;
        var position = thief.transform.position;
        // 150 more frames of clicking must leave the dead thief's health and position unchanged.
        Host.Play("click 3");
        Assert.Equal(health, enemy.Health);
        Assert.Equal(position, thief.transform.position);
        // Any thief still at full health here, such as a new one, stands at least 10 units from
        // the player.
        Assert.All(Thieves().Where(t => t.GetComponent<Enemy>().Health == 100), t => Assert.True(Distance(t, Player()) >= 10));
    }

    [Fact]
    public void ThievesWalkUpAndStrike() {
        Start();
        var spawns = Thieves().Select(t => t.transform.position).ToArray();
        // During the first second, 50 frames, no thief moves from where it appeared.
        Host.Play("wait 1");
        Assert.Equal(spawns, Thieves().Select(t => t.transform.position));
        var thief = WalkToThief();
        Assert.InRange(Distance(thief, Player()), 1.7f, 1.8f);
        var movement = Player().GetComponent<PlayerMovement>();
        // Advances one frame at a time until the first strike lands, for up to 500 frames; one
        // strike is expected to take 20 to 49 points.
        for (int frame = 0; frame < 500 && movement.Health == 100; frame++) Host.Play("wait");
        Assert.InRange(movement.Health, 51, 80);
        Assert.Contains("PlayerHit", Engine.Sounds);
        var blood = Player().GetComponentInChildren<ParticleSystem>();
        // The blood effect stays a child of the player.
        Assert.Equal(Player().transform, blood.transform.parent);
        Assert.True(blood.isPlaying);
    }

    [Fact]
    public void PlayerDiesAndEverythingRespawns() {
        WalkToThief();
        var player = Player();
        // Set to 3 so that the HUD after respawning can show the count reset to 0.
        Startup.Instance.Kills = 3;
        // Player() returns the old object until it leaves the scene; the loop ends once it gives
        // another object, for up to 5000 frames.
        for (int frame = 0; frame < 5000 && Player() == player; frame++) Host.Play("wait");
        Assert.Contains("PlayerDead", Engine.Sounds);
        Host.Play("wait");
        // The frame after the respawn does not play the welcome sound again.
        Assert.DoesNotContain("Welcome", Engine.Sounds);
        Assert.Equal(new[] { "YOU'RE DEAD!" }, Engine.Labels);
        Assert.Equal(new Vector3(0, 1, 0), Assert.Single(GameObject.FindGameObjectsWithTag("Player")).transform.position);
        Assert.Equal(new Vector3(0, 1, 4), Moto().transform.position);
        Assert.All(Thieves(), t => Assert.Equal(100, t.GetComponent<Enemy>().Health));
        // Enter leaves the death screen and shows the HUD with kills back at 0.
        Host.Play("enter");
        Assert.Equal(new[] { "HEALTH: 100    KILLS: 0" }, Engine.Labels);
    }

    [Fact]
    public void EMountsTheBikeOnlyWhenNearAndFacingIt() {
        var player = Start();
        var motoArms = Moto().GetComponentInChildren<Arms>().GetComponent<SkinnedMeshRenderer>();
        // E is tried first 4 units from the bike, and again 2 units closer but turned away; the
        // assertion below checks that neither mounted it before the player turns back to face the
        // bike.
        Host.Play("e");
        Host.Play("w 0.4");
        Host.Play("mouse 180");
        Host.Play("e");
        Assert.Null(player.transform.parent);
        Host.Play("mouse 180");
        Host.Play("e");
        var seat = Moto().GetComponentInChildren<VehicleSeat>().transform;
        Assert.Equal(seat, player.transform.parent);
        // Once mounted, the player sits exactly at the seat's world position.
        Assert.Equal(seat.position, player.transform.position);
        var controller = player.GetComponent<FirstPersonController>();
        // The bike points to a yaw of -90, which the mouse look is expected to hold as 270.
        Assert.Equal(270, controller.MouseLook.RotationY, 2);
        Assert.True(controller.DisableKeyboard);
        // While riding, the player's own arms and knife are hidden and the bike's arms are shown.
        Assert.False(player.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
        Assert.False(player.GetComponentInChildren<Knife>().GetComponent<MeshRenderer>().enabled);
        Assert.True(motoArms.enabled);
        Assert.True(Moto().GetComponent<MotoMovement>().ControlEnabled);
        Host.Play("wait");
        Assert.True(player.GetComponentInChildren<Animation>().IsPlaying("Bike"));
    }

    [Fact]
    public void WRidesTheBikeForwardUntilDragStopsIt() {
        Mount();
        var moto = Moto().transform;
        // One second of W moves the bike 4 to 6 units along -x, its heading, and leaves z at 4.
        Host.Play("w 1");
        Assert.InRange(moto.position.x, -6, -4);
        Assert.Equal(4, moto.position.z, 2);
        Host.Play("wait 0.5");
        // With W released, the bike still coasts past -6 within half a second, and two more
        // seconds bring it to a stop.
        Assert.True(moto.position.x < -6);
        Host.Play("wait 2");
        var stopped = moto.position;
        Host.Play("s 1");
        Assert.Equal(stopped, moto.position);
    }

    // How far a command turns the bike's forward axis, its local -Y, to the right, in degrees.
    static double Turn(Transform moto, string command) {
        var before = moto.TransformDirection(new Vector3(0, -1, 0));
        Host.Play(command);
        var after = moto.TransformDirection(new Vector3(0, -1, 0));
        return Math.Atan2(before.z * after.x - before.x * after.z, before.x * after.x + before.z * after.z) * 180 / Math.PI;
    }

    [Fact]
    public void SteeringLeaningAndEngineSoundFollowTheSpeed() {
        Mount();
        var moto = Moto().transform;
        var mesh = Moto().GetComponentInChildren<MeshRenderer>().transform;
        // At a standstill, D does not steer.
        Assert.Equal(0, Turn(moto, "d 1"), 3);
        var standing = Engine.Sounds.Count;
        Host.Play("w");
        // After one frame of W, one frame of W with D turns the bike 2 degrees.
        Assert.Equal(2, Turn(moto, "w d"), 2);
        Host.Play("w d 1");
        // After a second of steering, the mesh's lean, read as its local yaw, is between 20 and
        // 46.1 degrees.
        Assert.InRange(mesh.localRotation.eulerAngles.y, 20, 46.1f);
        Host.Play("w 3");
        // Three seconds at speed play the engine sound more than three times as often as one
        // second standing still.
        Assert.True(Engine.Sounds.Count > 3 * standing);
        // With D released, the lean settles back to at most 2.1 degrees.
        Assert.InRange(mesh.localRotation.eulerAngles.y, 0, 2.1f);
        // At full speed, one frame of steering turns only about 1 degree, half the turn at low
        // speed.
        Assert.InRange(Turn(moto, "w d"), 0.99, 1.02);
        var before = moto.position;
        Host.Play("w 0.5");
        // Half a second covers 9.5 to 10 units, about 20 units a second.
        Assert.InRange((moto.position - before).magnitude, 9.5f, 10.01f);
    }

    [Fact]
    public void EAgainPutsThePlayerBesideTheBike() {
        var player = Mount();
        Host.Play("w d 1");
        Host.Play("wait 3");
        Host.Play("enter");
        Assert.Null(player.transform.parent);
        // Dismounting leaves the player off the bike's hierarchy, 2 units from the seat.
        Assert.Equal(2, Distance(player, Moto().GetComponentInChildren<VehicleSeat>().gameObject), 2);
        var controller = player.GetComponent<FirstPersonController>();
        // The controller rebuilds the rotation from RotationY every frame, so the two must match
        // or the view would jump on the next frame.
        Assert.Equal(player.transform.rotation.eulerAngles.y, controller.MouseLook.RotationY, 2);
        Assert.False(controller.DisableKeyboard);
        Assert.True(player.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
        Assert.True(player.GetComponentInChildren<Knife>().GetComponent<MeshRenderer>().enabled);
        Assert.False(Moto().GetComponentInChildren<Arms>().GetComponent<SkinnedMeshRenderer>().enabled);
        // Mounting again faces the player along the bike's steered heading.
        Host.Play("e");
        var heading = Moto().transform.TransformDirection(new Vector3(0, -1, 0));
        // Only x and z are compared, so the bike's heading sets the player's yaw.
        Assert.Equal(heading.x, player.transform.TransformDirection(Vector3.forward).x, 2);
        Assert.Equal(heading.z, player.transform.TransformDirection(Vector3.forward).z, 2);
        // A second E dismounts again; S then walks the player back while the bike, with nobody on
        // it, stays where it was.
        Host.Play("e");
        var bike = Moto().transform.position;
        Host.Play("s 1");
        Assert.Equal(bike, Moto().transform.position);
        Assert.True(Distance(player, Moto()) > 6);
    }
}
