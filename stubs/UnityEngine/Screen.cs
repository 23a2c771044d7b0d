// Stand-in for the Unity engine: input, the labels of the screen, the cursor and quitting.
using System.Collections.Generic;

namespace UnityEngine;

public enum KeyCode { W, A, S, D, E, Return, Escape, Mouse0 }

public static class Input {
    static HashSet<KeyCode> held = new HashSet<KeyCode>();
    static HashSet<KeyCode> down = new HashSet<KeyCode>();
    static float mouseX;

    // The host sets the keys held in the coming frame, whether they were pressed in it, and the mouse's sideways move.
    public static void Set(IEnumerable<KeyCode> keys, bool pressed, float mouseMove) {
        held = new HashSet<KeyCode>(keys);
        down = pressed ? held : new HashSet<KeyCode>();
        mouseX = mouseMove;
    }

    public static bool anyKeyDown { get { return down.Count > 0; } }

    public static bool GetKeyDown(KeyCode key) {
        return down.Contains(key);
    }

    public static float GetAxis(string axisName) {
        if (axisName == "Horizontal") return Axis(KeyCode.D, KeyCode.A);
        if (axisName == "Vertical") return Axis(KeyCode.W, KeyCode.S);
        return axisName == "Mouse X" ? mouseX : 0;
    }

    static float Axis(KeyCode positive, KeyCode negative) {
        return (held.Contains(positive) ? 1 : 0) - (held.Contains(negative) ? 1 : 0);
    }

    public static bool GetButton(string buttonName) {
        return Button(buttonName, held);
    }

    public static bool GetButtonDown(string buttonName) {
        return Button(buttonName, down);
    }

    // Fire1 is the left mouse button, Fire2 is E or Enter.
    static bool Button(string buttonName, HashSet<KeyCode> keys) {
        if (buttonName == "Fire1") return keys.Contains(KeyCode.Mouse0);
        return buttonName == "Fire2" && (keys.Contains(KeyCode.E) || keys.Contains(KeyCode.Return));
    }
}

public static class GUI {
    public static GUISkin skin = new GUISkin();
    public static Color contentColor;

    /// <summary>
    /// The rectangle is ignored and the text is only recorded, unlike Unity, which draws it.
    /// </summary>
    public static void Label(Rect position, string text) {
        Engine.Labels.Add(text);
    }
}

public class GUISkin {
    public GUIStyle label = new GUIStyle();
}

public class GUIStyle {
    public Font font;
    public int fontSize;

    public Vector2 CalcSize(GUIContent content) {
        // The size is estimated from the character count and font size, not measured from the font
        // as Unity does.
        return new Vector2(content.text.Length * fontSize * 0.6f, fontSize * 1.2f);
    }
}

public class GUIContent {
    public string text;

    public GUIContent(string text) {
        this.text = text;
    }
}

public struct Rect {
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }
}

public struct Color {
    public float r, g, b, a;

    public static Color red { get { return new Color { r = 1, a = 1 }; } }
}

public static class Screen {
    public static int width = 1280;
    public static int height = 720;
}

public enum CursorLockMode { None, Locked }

public static class Cursor {
    public static bool visible = true;
    public static CursorLockMode lockState;
}

public static class Application {
    public static void Quit() {
        Engine.Quit = true;
    }
}
