// Host: the player (stands in for the Unity player: starts the first scene, turns commands into
// button clicks, touches and frames, and prints the screen as text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

/// <summary>
/// Player drives the game from text commands. The constructor resets the engine and opens Start,
/// Execute parses one command and turns it into clicks, touches, keys, reflection calls or frames,
/// and Show and Info print the state back as text.
/// </summary>
public class Player
{
    public const string Help =
        "commands (one a line):\n" +
        "  tap NAME                  press a UI button, or touch down and up at the object (a board cell is named\n" +
        "                            col,row; @x,y is a world point); where names repeat, Parent/Child names one\n" +
        "  drag A B [C ...]          touch down on A, move over each next, up on the last (objects or @x,y points)\n" +
        "  uidrag NAME DX [DY]       UI pointer down, drag by DX,DY pixels and up on the object (carousel)\n" +
        "  key NAME                  a key press for one frame (key A)\n" +
        "  call Type.Method [args]   the game's static calls that no button reaches:\n" +
        "                            ChessBoardUtil.LoadPrefabFromBundle URL NAME, StringDecryptor.DecryptString TEXT true|false\n" +
        "  send NAME Message         GameObject.SendMessage of OnPauseGame or OnResumeGame\n" +
        "  wait SECONDS              run frames of 1/60 s\n" +
        "  show                      the screen as text\n" +
        "  info NAME                 one object: position, look, its scripts' plain fields\n" +
        "  help, quit\n" +
        "tap, drag, uidrag, key, call and send run 0.5 s of frames afterwards so that loads and short animations\n" +
        "settle; use wait for longer ones. Debug.Log lines are printed as they happen.";

    // The game's public static calls that no button reaches (jobs 19 and 20).
    static readonly string[] Calls = { "ChessBoardUtil.LoadPrefabFromBundle", "StringDecryptor.DecryptString" };
    // The messages the code declares for SendMessage (PauseBehaviour).
    static readonly string[] Messages = { "OnPauseGame", "OnResumeGame" };

    /// <summary>
    /// Settle is the number of seconds of frames run after construction, after the commands listed
    /// in Help, and inside Call.
    /// </summary>
    public float Settle = 0.5f;

    /// <summary>
    /// The steps run in order. Reset comes first, then the working folder, the seed, the language
    /// and the service flags. RegisterAll must run before LoadScene("Start"), and a first settle
    /// then runs Start's startup frames.
    /// </summary>
    public Player(string dataDir, int seed, string lang, string server, bool noFill, bool skipVideo)
    {
        // The full path is used so that Reset and SetCurrentDirectory both get the same absolute
        // folder.
        dataDir = Path.GetFullPath(dataDir);
        Engine.Reset(dataDir);
        // Relative paths of the game (the screenshots of key A) land in the data folder.
        Directory.SetCurrentDirectory(dataDir);
        Engine.Seed(seed);
        Engine.Language = lang == "zh" ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
        if (!string.IsNullOrEmpty(server))
        {
            // An empty or null server leaves the engine's own server value unchanged.
            Engine.ServerOverride = server;
        }
        ServiceSettings.NoFill = noFill;
        ServiceSettings.SkipVideo = skipVideo;
        Engine.ResourcesRoot = Path.Combine(RepoRoot(), "Assets", "Resources");
        Scenes.RegisterAll();
        Engine.LoadScene("Start");
        Engine.Run(Settle);
    }

    // The folder holding Assets/Resources, found upwards from the program.
    public static string RepoRoot()
    {
        // The walk goes up from the program folder until it finds Assets/Resources. If it reaches
        // the drive root without finding it, it returns the current directory, which during
        // construction is already the data folder.
        DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory);
        while (d != null && !Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources")))
        {
            d = d.Parent;
        }
        return d == null ? Directory.GetCurrentDirectory() : d.FullName;
    }

    /// <summary>
    /// Execute returns "" on success, "= value" for call, and "error: ..." for any failure; it does
    /// not let exceptions escape. Blank lines and lines starting with # do nothing. Commands that
    /// break out of the switch get a Settle of frames afterwards, and commands that return early do
    /// not.
    /// </summary>
    public string Execute(string line)
    {
        List<string> a = Split(line);
        if (a.Count == 0 || a[0].StartsWith("#"))
        {
            return "";
        }
        try
        {
            switch (a[0])
            {
                case "call": return Call(a);
                case "tap":
                    {
                        Need(a, 2);
                        // A name starting with @ is a world point and skips the button lookup. A
                        // named object without a Button is touched instead, with the same name
                        // given twice, so Touch does a down and an up with no moves.
                        Button button = a[1].StartsWith("@") ? null : Obj(a[1]).GetComponent<Button>();
                        if (button != null)
                        {
                            Engine.PressButton(button);
                        }
                        else
                        {
                            Touch(new List<string> { a[1], a[1] });
                        }
                        break;
                    }
                case "drag":
                    Need(a, 3);
                    // All arguments after "drag" become touch points, so dragging across several
                    // objects is one continuous touch.
                    Touch(a.GetRange(1, a.Count - 1));
                    break;
                case "uidrag":
                    {
                        Need(a, 3);
                        GameObject go = Obj(a[1]);
                        // Example: an object at screen (100, 200) with "uidrag X 50" gives q =
                        // (150, 200). DY defaults to 0 when it is left out.
                        Vector2 p = (Vector2)Engine.ScreenPoint(go.transform.position);
                        Vector2 q = new Vector2(p.x + F(a[2]), p.y + (a.Count > 3 ? F(a[3]) : 0f));
                        Engine.PointerDown(go, p);
                        Engine.PointerDrag(go, p, q);
                        Engine.PointerUp(go, q);
                        break;
                    }
                case "send":
                    {
                        Need(a, 3);
                        // Only the two declared messages are accepted. Every project script on the
                        // object that has a parameterless instance method with that name is
                        // invoked, private methods included.
                        if (Array.IndexOf(Messages, a[2]) < 0)
                        {
                            return "error: send takes " + string.Join(" or ", Messages);
                        }
                        int n = 0;
                        foreach (Component c in GameComps(Obj(a[1])))
                        {
                            MethodInfo m = c.GetType().GetMethod(a[2], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
                            if (m != null)
                            {
                                m.Invoke(c, null);
                                n++;
                            }
                        }
                        if (n == 0)
                        {
                            return "error: no script on " + a[1] + " has " + a[2];
                        }
                        break;
                    }
                case "key":
                    Need(a, 2);
                    // The key name is parsed ignoring case, so "a" means KeyCode.A. An unknown
                    // name throws, and the catch below turns that into an error line.
                    Engine.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
                    break;
                case "wait":
                    Need(a, 2);
                    // wait returns straight away, so it runs exactly the seconds given, with no
                    // extra Settle.
                    Engine.Run(F(a[1]));
                    return "";
                case "show": return Show();
                case "info": Need(a, 2); return Info(Obj(a[1]));
                case "help": return Help;
                case "quit": return "";
                default: return "error: unknown command " + a[0] + " (help lists them)";
            }
            Engine.Run(Settle);
            return "";
        }
        catch (Exception e)
        {
            // Exceptions thrown inside methods called by reflection arrive wrapped. Unwrapping
            // them makes the error line name the game's own exception.
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            return "error: " + e.GetType().Name + ": " + e.Message;
        }
    }

    static void Need(List<string> a, int n)
    {
        if (a.Count < n)
        {
            throw new ArgumentException("too few arguments (help lists them)");
        }
    }

    static float F(string s)
    {
        // Parsing uses the invariant culture, so "0.5" reads the same whatever the machine's
        // locale is.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    // An object by its name, or by a path Parent/Child where names repeat (active ones first).
    static GameObject Obj(string path)
    {
        // The last name must match the object and each earlier name the next parent up. The chain
        // does not need to reach the root. Active objects come first, and among equally active
        // ones the engine's order decides, because OrderBy keeps ties in order.
        string[] names = path.Split('/');
        GameObject go = Engine.Objects.Where(g => Matches(g.transform, names, names.Length - 1))
            .OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();
        if (go == null)
        {
            throw new ArgumentException("no object named " + path);
        }
        return go;
    }

    static bool Matches(Transform t, string[] names, int i)
    {
        // i below zero means every name has matched. A missing parent before that point fails the
        // match.
        return i < 0 || (t != null && t.name == names[i] && Matches(t.parent, names, i - 1));
    }

    // A touch across the named objects (or @x,y world points): down on the first, moves, up on
    // the last, at their screen points.
    static void Touch(List<string> names)
    {
        List<Vector3> pts = new List<Vector3>();
        foreach (string n in names)
        {
            if (n.StartsWith("@"))
            {
                // "@x,y" becomes a world point at z 0. A value without a comma fails when xy[1] is
                // read.
                string[] xy = n.Substring(1).Split(',');
                pts.Add(Engine.ScreenPoint(new Vector3(F(xy[0]), F(xy[1]), 0f)));
            }
            else
            {
                pts.Add(Engine.ScreenPoint(Obj(n).transform.position));
            }
        }
        Engine.TouchBegin(pts[0]);
        // Moves happen only on a real path: three or more points, or first and last names that
        // differ. A tap passes one name twice and gets only a down and an up. "drag A A" with
        // exactly two equal names also gets no moves.
        if (pts.Count > 2 || names[0] != names[names.Count - 1])
        {
            // A finger stays on each point for a few frames (about 0.13 s), moving a little.
            for (int i = 1; i < pts.Count; i++)
            {
                for (int f = 0; f < 8; f++)
                {
                    Engine.TouchMove(pts[i]);
                }
            }
        }
        Engine.TouchEnd(pts[pts.Count - 1]);
    }

    // ---- call ----

    string Call(List<string> a)
    {
        Need(a, 2);
        // Only the listed static methods are accepted. The type name is everything before the last
        // dot and is looked up in the game's assembly.
        if (Array.IndexOf(Calls, a[1]) < 0)
        {
            throw new ArgumentException("call takes " + string.Join(" or ", Calls) + "; buttons are pressed with tap");
        }
        int dot = a[1].LastIndexOf('.');
        Type t = typeof(Main).Assembly.GetType(a[1].Substring(0, dot));
        List<string> args = a.GetRange(2, a.Count - 2);
        MethodInfo m = t.GetMethod(a[1].Substring(dot + 1), BindingFlags.Public | BindingFlags.Static);
        ParameterInfo[] ps = m.GetParameters();
        // The number of arguments must match the parameter count exactly. Optional parameters are
        // not filled in.
        if (args.Count != ps.Length)
        {
            throw new ArgumentException(a[1] + " takes " + ps.Length + " arguments");
        }
        object[] vals = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            // Each argument string is converted to its parameter's type with the invariant
            // culture, so "true" becomes a bool and "1.5" a float.
            vals[i] = System.Convert.ChangeType(args[i], ps[i].ParameterType, CultureInfo.InvariantCulture);
        }
        object r = m.Invoke(null, vals);
        // Call settles by itself because the "call" case returns without reaching the Settle after
        // the switch.
        Engine.Run(Settle);
        return "= " + (r == null ? "null" : r.ToString());
    }

    /// <summary>
    /// Words are split on whitespace. Double quotes group words that contain spaces and are not
    /// kept in the result. "" gives an empty argument, because the quote starts a word. An unclosed
    /// quote runs to the end of the line.
    /// </summary>
    static List<string> Split(string line)
    {
        List<string> r = new List<string>();
        StringBuilder cur = null;
        bool quoted = false;
        foreach (char ch in (line ?? "").Trim())
        {
            if (ch == '"')
            {
                quoted = !quoted;
                cur = cur ?? new StringBuilder();
            }
            else if (char.IsWhiteSpace(ch) && !quoted)
            {
                if (cur != null)
                {
                    r.Add(cur.ToString());
                    cur = null;
                }
            }
            else
            {
                (cur = cur ?? new StringBuilder()).Append(ch);
            }
        }
        if (cur != null)
        {
            r.Add(cur.ToString());
        }
        return r;
    }

    // ---- show ----

    public string Show()
    {
        // Only objects active in the hierarchy are shown, so children of hidden panels are left
        // out.
        List<GameObject> live = Engine.Objects.Where(g => g != null && g.activeInHierarchy).ToList();
        StringBuilder sb = new StringBuilder();
        sb.Append("scene: ").Append(Engine.ActiveScene).Append("   time ")
          .Append(Time.time.ToString("0.00", CultureInfo.InvariantCulture)).Append(" s\n");

        // Only non-empty texts are listed, with line breaks turned into " / " so that each text
        // stays on one line.
        sb.Append("texts:\n");
        foreach (GameObject g in live)
        {
            Text t = g.GetComponent<Text>();
            if (t != null && !string.IsNullOrEmpty(t.text))
            {
                sb.Append("  ").Append(g.name).Append(": ").Append(t.text.Replace("\n", " / ")).Append('\n');
            }
        }

        Board(live, sb);
        // Merge Seven's block waiting in the tray: its number(s) in the tile's label order.
        foreach (GameObject g in live.Where(g => g.name == "NewChessOne" || g.name == "NewChessTwo"))
        {
            // One "waiting:" line is printed for each active tray group, followed by the labels of
            // all its tile children.
            sb.Append("waiting:");
            foreach (TextMesh tm in g.GetComponentsInChildren<TextMesh>())
            {
                sb.Append(' ').Append(tm.text);
            }
            sb.Append('\n');
        }

        List<string> buttons = new List<string>();
        List<string> images = new List<string>();
        List<string> panels = new List<string>();
        List<string> sounds = new List<string>();
        Dictionary<string, int> counts = new Dictionary<string, int>();
        foreach (GameObject g in live)
        {
            // A button is listed with "(off)" when it is not interactable, followed by its image
            // look. Any other image appears only when it has a sprite or a non-white colour.
            Button b = g.GetComponent<Button>();
            Image img = g.GetComponent<Image>();
            string look = img == null ? "" : Look(img);
            if (b != null)
            {
                buttons.Add(g.name + (b.interactable ? "" : "(off)") + look);
            }
            else if (look != "")
            {
                // The first image with a given name keeps its look, and later images with the same
                // name only raise its count.
                if (counts.ContainsKey(g.name))
                {
                    counts[g.name]++;
                }
                else
                {
                    counts[g.name] = 1;
                    images.Add(g.name + "\t" + look);
                }
            }
            // The panel test looks only at the name, so a button or text whose name contains one
            // of the words is listed as a panel too.
            if (IsPanel(g.name))
            {
                panels.Add(g.name);
            }
            AudioSource au = g.GetComponent<AudioSource>();
            // Only sources that are playing right now are listed, with their clip name when a clip
            // is set.
            if (au != null && au.isPlaying)
            {
                sounds.Add(g.name + (au.clip != null ? "(" + au.clip.name + ")" : ""));
            }
        }
        // A name seen more than once is printed as "name xN" without a look. A name seen once gets
        // its look appended, for example "Icon1=#FFC208".
        images = images.Select(k => k.Split('\t')).Select(k => counts[k[0]] > 1 ? k[0] + " x" + counts[k[0]] : k[0] + k[1]).ToList();
        sb.Append("buttons: ").Append(string.Join("  ", buttons)).Append('\n');
        sb.Append("images: ").Append(string.Join("  ", images)).Append('\n');
        sb.Append("panels: ").Append(string.Join("  ", panels)).Append('\n');
        sb.Append("playing: ").Append(string.Join("  ", sounds));
        return sb.ToString();
    }

    // An image's sprite name and its colour when not white.
    static string Look(Image img)
    {
        string s = img.sprite != null ? "[" + img.sprite.name + "]" : "";
        Color c = img.color;
        // Any channel below 1, alpha included, adds the colour. Pure white with full alpha shows
        // only the sprite part.
        if (c.r != 1f || c.g != 1f || c.b != 1f || c.a != 1f)
        {
            s += "=" + Hex(c);
        }
        return s;
    }

    static string Hex(Color c)
    {
        // Each channel is clamped to 0..1, scaled to 0..255, rounded and written as two hex
        // digits. For IconOn: 1 → FF, 0.76 × 255 = 193.8 → C2, 0.03 × 255 = 7.65 → 08, giving
        // #FFC208. Alpha is added only when it is below 1.
        Func<float, string> h = v => ((int)Math.Round(Mathf.Clamp01(v) * 255)).ToString("X2");
        return "#" + h(c.r) + h(c.g) + h(c.b) + (c.a < 1f ? h(c.a) : "");
    }

    static bool IsPanel(string n)
    {
        // The test is a case-sensitive substring match, so for example "PopTipText" counts because
        // it contains "Pop".
        foreach (string w in new[] { "Panel", "Pop", "Overlay", "AdBreak", "Lantara" })
        {
            if (n.Contains(w))
            {
                return true;
            }
        }
        return false;
    }

    // Cells named "col,row" with a TextMesh child, printed row 0 (the top) first.
    static void Board(List<GameObject> live, StringBuilder sb)
    {
        // Cells are grouped by their parent, so each board object prints separately. A cell with
        // no parent forms its own group.
        Dictionary<Transform, Dictionary<(int, int), string>> boards = new Dictionary<Transform, Dictionary<(int, int), string>>();
        foreach (GameObject g in live)
        {
            string[] p = g.name.Split(',');
            int c, r;
            // The name must be exactly two integers separated by one comma. Anything else is
            // skipped.
            if (p.Length != 2 || !int.TryParse(p[0], out c) || !int.TryParse(p[1], out r))
            {
                continue;
            }
            TextMesh tm = g.GetComponentInChildren<TextMesh>();
            if (tm == null)
            {
                continue;
            }
            Transform key = g.transform.parent;
            if (key == null)
            {
                key = g.transform;
            }
            if (!boards.ContainsKey(key))
            {
                boards[key] = new Dictionary<(int, int), string>();
            }
            // An empty label prints as ".", so an empty cell can be told apart from a missing one,
            // which prints as "-".
            boards[key][(c, r)] = string.IsNullOrEmpty(tm.text) ? "." : tm.text;
        }
        foreach (KeyValuePair<Transform, Dictionary<(int, int), string>> b in boards)
        {
            // The size comes from the highest column and row plus one. For example, cells up to
            // 4,4 give 5x5. Each value is right-aligned in five characters.
            int cols = b.Value.Keys.Max(k => k.Item1) + 1;
            int rows = b.Value.Keys.Max(k => k.Item2) + 1;
            sb.Append("board ").Append(b.Key.name).Append(" (").Append(cols).Append('x').Append(rows).Append("):\n");
            for (int r = 0; r < rows; r++)
            {
                sb.Append(' ');
                for (int c = 0; c < cols; c++)
                {
                    string v;
                    sb.Append(b.Value.TryGetValue((c, r), out v) ? v.PadLeft(5) : "    -");
                }
                sb.Append('\n');
            }
        }
    }

    /// <summary>
    /// The list of script types is filled on the first GameComps call and reused afterwards.
    /// </summary>
    static List<Type> gameTypes;

    /// <summary>
    /// This is the generic GetComponent&lt;T&gt;() with no parameters. It is made for each script
    /// type in Comp.
    /// </summary>
    static readonly MethodInfo GetComp = typeof(GameObject).GetMethods()
        .First(m => m.Name == "GetComponent" && m.IsGenericMethod && m.GetParameters().Length == 0);

    static Component Comp(GameObject go, Type t)
    {
        Component c = (Component)GetComp.MakeGenericMethod(t).Invoke(go, null);
        // An object that compares equal to null is returned as a plain null reference.
        return c == null ? null : c;
    }

    // The project's scripts on an object (the engine keeps its component list to itself).
    static IEnumerable<Component> GameComps(GameObject go)
    {
        if (gameTypes == null)
        {
            // Script types are taken from both the game's assembly and TableView's assembly,
            // keeping only concrete, non-generic MonoBehaviour types.
            gameTypes = typeof(Main).Assembly.GetTypes().Concat(typeof(Tacticsoft.TableView).Assembly.GetTypes())
                .Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType).ToList();
        }
        foreach (Type t in gameTypes)
        {
            Component c = Comp(go, t);
            // The exact-type check stops a script found through a base type from being listed
            // again under that base.
            if (c != null && c.GetType() == t)
            {
                yield return c;
            }
        }
    }

    // A script's plain fields (numbers, flags, text, enums), private ones too.
    static string Fields(Component c)
    {
        List<string> r = new List<string>();
        // The walk goes from the script's own class up to MonoBehaviour. DeclaredOnly makes each
        // field appear once, at the level that declares it, with the most derived fields printed
        // first.
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                Type ft = f.FieldType;
                // Only numbers, flags, enums and strings are printed. References to objects,
                // arrays and structs such as Vector3 are skipped.
                if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string))
                {
                    r.Add(f.Name + "=" + f.GetValue(c));
                }
            }
        }
        return c.GetType().Name + " {" + string.Join(", ", r) + "}";
    }

    static string Info(GameObject g)
    {
        StringBuilder sb = new StringBuilder();
        // Coordinates keep at most two decimals, so -4.2 prints as -4.2 and 0 prints as 0.
        Func<Vector3, string> v = p => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z);
        sb.Append(g.name).Append(g.activeInHierarchy ? " active" : " inactive")
          .Append(" pos ").Append(v(g.transform.position))
          .Append(" local ").Append(v(g.transform.localPosition))
          .Append(" scale ").Append(v(g.transform.localScale))
          .Append(" children ").Append(g.transform.childCount);
        Text t = g.GetComponent<Text>();
        if (t != null)
        {
            sb.Append(" text '").Append(t.text).Append("' size ").Append(t.fontSize).Append(" color ").Append(Hex(t.color));
        }
        Image img = g.GetComponent<Image>();
        if (img != null)
        {
            sb.Append(" image").Append(Look(img));
        }
        // SpriteRenderer and TextMesh are searched in the children too, so a tile root shows its
        // child sprite and label. Text, Image, Renderer and the collider are read from the object
        // itself.
        SpriteRenderer sr = g.GetComponentInChildren<SpriteRenderer>();
        if (sr != null)
        {
            sb.Append(" sprite ").Append(sr.sprite != null ? sr.sprite.name : "none").Append(' ').Append(Hex(sr.color));
        }
        Renderer rd = g.GetComponent<Renderer>();
        if (rd != null && rd.material != null)
        {
            Vector2 o = rd.material.mainTextureOffset;
            sb.Append(" texture offset ").Append(v(new Vector3(o.x, o.y, 0f)));
        }
        TextMesh tm = g.GetComponentInChildren<TextMesh>();
        if (tm != null)
        {
            sb.Append(" label '").Append(tm.text).Append('\'');
        }
        BoxCollider2D col = g.GetComponent<BoxCollider2D>();
        if (col != null)
        {
            sb.Append(" collider ").Append(col.enabled ? "on" : "off");
        }
        // Each project script on the object adds one line with its plain fields.
        foreach (Component c in GameComps(g))
        {
            sb.Append("\n  ").Append(Fields(c));
        }
        return sb.ToString();
    }
}
