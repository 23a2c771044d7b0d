// The host's part: builds the objects that the scripts look up, runs the frames for typed commands and
// prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// Drives the game as a console program: Build makes the objects, Play turns one typed line into
/// frames of held keys, and Screen reports the result; the tests call Build and Play directly.
/// </summary>
public static class Host {
    /// <summary>
    /// Printed in place of the screen when Play rejects a line.
    /// </summary>
    const string Usage = "keys: w a s d e enter click esc, held for the seconds that follow (a frame without); mouse <degrees>; wait <seconds>";

    /// <summary>
    /// Play lowercases each word before looking it up here, so "W" and "Enter" work too; any word
    /// found here is held for every frame of its command.
    /// </summary>
    static readonly Dictionary<string, KeyCode> keyNames = new Dictionary<string, KeyCode> {
        { "w", KeyCode.W }, { "a", KeyCode.A }, { "s", KeyCode.S }, { "d", KeyCode.D }, { "e", KeyCode.E },
        { "enter", KeyCode.Return }, { "click", KeyCode.Mouse0 }, { "esc", KeyCode.Escape } };

    public static void Main() {
        Build();
        // A bare "wait" has no number, so it runs exactly one frame; that lets every Start run and
        // OnGUI draw before the first screen is printed.
        Play("wait");
        Console.Write(Screen());
        // Stops at the end of input, or once a frame has set Engine.Quit through Application.Quit.
        for (string line; !Engine.Quit && (line = Console.ReadLine()) != null;) {
            Console.Write(Play(line) ? Screen() : Usage + "\n");
        }
    }

    /// <summary>
    /// Builds the scene object with Startup, its spawn points and the player, bike and thief prefabs.
    /// </summary>
    public static void Build() {
        // Clears the previous scene, pending invokes and the time, so Build can run again, as each
        // test does.
        Engine.Reset();
        var scene = new GameObject("Scene");
        var startup = scene.AddComponent<Startup>();
        // Spawn points are children of the scene object, so Engine.Load below brings them into the
        // scene with it.
        startup.PlayerSpawn = Spawn(scene, new Vector3(0, 1, 0), Quaternion.identity);
        // The bike's forward axis is its local -Y: level and pointing to a yaw of -90, local Z upward.
        startup.MotoSpawn = Spawn(scene, new Vector3(0, 1, 4), Quaternion.Euler(-90, -90, 0));
        // Four corners 15 units out on x and z, each about 21.2 units from the player's spawn.
        startup.ThiefSpawns = new[] { new Vector3(15, 1, 15), new Vector3(-15, 1, 15), new Vector3(15, 1, -15), new Vector3(-15, 1, -15) }
            .Select(p => Spawn(scene, p, Quaternion.identity)).ToArray();

        // The player, bike and thief objects are never passed to Engine.Load and are not children
        // of the scene, so they stay outside it. Their behaviours never run and tag searches never
        // find them; they serve only as originals for Instantiate, which loads the copies.
        var player = new GameObject("Player") { tag = "Player" };
        var movement = player.AddComponent<PlayerMovement>();
        player.AddComponent<FirstPersonController>();
        player.AddComponent<CharacterController>().radius = 0.7f;
        Child(player, "Camera").AddComponent<Camera>();
        var arms = Child(player, "Arms");
        arms.AddComponent<Arms>();
        Clips(arms, "MeleeIdle", "MeleeHit", "Bike");
        arms.AddComponent<SkinnedMeshRenderer>();
        var knife = Child(arms, "Knife");
        knife.AddComponent<Knife>();
        knife.AddComponent<MeshRenderer>();
        Child(player, "Blood").AddComponent<ParticleSystem>();
        // Each sound gets its own child object because AudioSource.Play records its object's name,
        // and that name is what Screen lists.
        movement.HitAudioSource = Sound(player, "PlayerHit");
        movement.DeadAudioSource = Sound(player, "PlayerDead");
        movement.WelcomeAudioSource = Sound(player, "Welcome");
        movement.GuiFont = new Font();
        startup.PlayerPrefab = player;

        var moto = new GameObject("Moto") { tag = "Moto" };
        moto.AddComponent<MotoMovement>();
        moto.AddComponent<CharacterController>().radius = 1;
        var mesh = Child(moto, "Mesh");
        mesh.AddComponent<MeshRenderer>();
        Child(mesh, "Seat").AddComponent<VehicleSeat>();
        var motoArms = Child(moto, "Arms");
        motoArms.AddComponent<Arms>();
        // The bike's arms start hidden; mounting is expected to show them.
        motoArms.AddComponent<SkinnedMeshRenderer>().enabled = false;
        Sound(moto, "MotoSound").gameObject.AddComponent<MotoSound>();
        startup.MotoPrefab = moto;

        var thief = new GameObject("Thief") { tag = "Enemy" };
        var enemy = thief.AddComponent<Enemy>();
        thief.AddComponent<ThiefMovement>();
        thief.AddComponent<CharacterController>();
        Clips(thief, "Walk", "ArmHit", "TookDamage");
        Child(thief, "Blood").AddComponent<ParticleSystem>();
        enemy.HitAudioSource = Sound(thief, "ThiefHit");
        enemy.DeadAudioSource = Sound(thief, "ThiefDead");
        startup.ThiefPrefab = thief;

        // Only now do the scene object and its spawn children enter the scene; nothing runs until
        // the first Engine.Frame.
        Engine.Load(scene);
    }

    /// <summary>
    /// The parent setter keeps the world position, and a new object sits at the origin unrotated.
    /// The child's local position therefore stays zero whenever the parent is at the origin
    /// unrotated, as every parent in Build is.
    /// </summary>
    static GameObject Child(GameObject parent, string name) {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static Transform Spawn(GameObject scene, Vector3 position, Quaternion rotation) {
        // Position and rotation are set after parenting, so they are taken as local to the scene
        // object.
        var spawn = Child(scene, "Spawn").transform;
        spawn.localPosition = position;
        spawn.localRotation = rotation;
        return spawn;
    }

    /// <summary>
    /// Adds one Animation holding a state for each clip name; Animation.Play ignores a name not
    /// added here.
    /// </summary>
    static void Clips(GameObject gameObject, params string[] names) {
        var animation = gameObject.AddComponent<Animation>();
        foreach (var name in names) animation.AddClip(name);
    }

    static AudioSource Sound(GameObject parent, string name) {
        return Child(parent, name).AddComponent<AudioSource>();
    }

    /// <summary>
    /// Runs the frames of one typed command; false when a word is not known.
    /// </summary>
    public static bool Play(string command) {
        // Empty entries are dropped, so an empty line gives no words and runs one frame, like
        // "wait".
        var words = command.ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float number = 0;
        // Every word must be a key name, "wait", "mouse" or a number; the first word that is none
        // of these fails the whole line before any frame runs. If several numbers are given, the
        // last one counts.
        foreach (var word in words) {
            bool known = keyNames.ContainsKey(word) || word == "wait" || word == "mouse";
            if (!known && !float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return false;
        }
        var keys = words.Where(keyNames.ContainsKey).Select(w => keyNames[w]).ToList();
        bool mouse = words.Contains("mouse");
        // A mouse command is one frame that turns by the number, in degrees. Otherwise the number
        // is seconds at 0.02 a frame, rounded, with at least one frame: "w 1" runs 50 frames, "w
        // 0.4" runs 20, and "w" or "wait" alone runs one.
        int frames = mouse ? 1 : Math.Max(1, (int)Math.Round(number / Time.deltaTime));
        // Cleared once per command, so Screen and the tests see only the sounds of this command's
        // frames.
        Engine.Sounds.Clear();
        for (int frame = 0; frame < frames && !Engine.Quit; frame++) {
            // The keys are held on every frame but count as pressed only on the first, so
            // GetKeyDown and GetButtonDown fire once per command; "click 3" presses once and then
            // holds for 150 frames.
            Input.Set(keys, frame == 0, mouse ? number : 0);
            Engine.Frame();
        }
        return true;
    }

    // The labels that OnGUI drew, the sounds that played, and where the player, the bike and each thief stand.
    static string Screen() {
        var text = new StringBuilder();
        foreach (var label in Engine.Labels) text.AppendLine(label);
        if (Engine.Sounds.Count > 0) {
            // Repeats are folded: a sound played three times prints as its name followed by x3,
            // and names are listed in the order each first played.
            text.AppendLine("sounds: " + string.Join(", ", Engine.Sounds.GroupBy(s => s).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key)));
        }
        foreach (var player in GameObject.FindGameObjectsWithTag("Player")) {
            // eulerAngles gives each angle in 0..360, so a yaw of -90 prints as 270.
            var yaw = player.transform.rotation.eulerAngles.y;
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "player at {0} facing {1:0}, health {2}", Where(player), yaw, player.GetComponent<PlayerMovement>().Health));
        }
        foreach (var moto in GameObject.FindGameObjectsWithTag("Moto")) text.AppendLine("bike at " + Where(moto));
        foreach (var thief in GameObject.FindGameObjectsWithTag("Enemy")) {
            text.AppendLine(string.Format("thief at {0}, health {1}", Where(thief), thief.GetComponent<Enemy>().Health));
        }
        return text.ToString();
    }

    /// <summary>
    /// Always one decimal with a point, whatever the current culture.
    /// </summary>
    static string Where(GameObject gameObject) {
        var p = gameObject.transform.position;
        return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", p.x, p.y, p.z);
    }
}
