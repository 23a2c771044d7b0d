using System;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;
using Xunit;

// Each test builds the example's scene and plays it with typed commands through the frame loop.
public class GameTests {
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
        Host.Play("mouse " + Math.Atan2(to.x, to.z) * 180 / Math.PI);
        Host.Play("w " + (to.magnitude - 8) / 5);
        Host.Play("wait 4");
        return thief;
    }

    static GameObject Mount() {
        var player = Start();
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
        Assert.InRange(Thieves().Length, 1, 4);
        foreach (var thief in Thieves()) {
            Assert.All(Thieves().Where(t => t != thief).Append(player), o => Assert.True(Distance(o, thief) >= 10));
        }
    }

    [Fact]
    public void FirstKeyPressShowsTheHud() {
        Start();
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
}
