// Stand-in for the Unity player: builds the game's scene out of blank placeholders (what the editor's
// scene file and inspector would hold), runs frames and reads typed commands. Tests drive the game
// through the same members.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Player
{
    static Transform _canvas;

    public static void Main(string[] args)
    {
        Load(args.Length > 0 ? (GameManager.VersionType)Enum.Parse(typeof(GameManager.VersionType), args[0], true) : GameManager.VersionType.PC);
        Console.WriteLine(Screen());
        string line;
        // Frames run only while a command is being carried out, so game time stands still between
        // commands, unlike the Unity player, which keeps running frames on its own.
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
            {
                continue;
            }
            switch (w[0])
            {
                case "wait": Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
                case "key": Key(w[1]); break;
                case "tap": Tap(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)); break;
                case "click": Click(w[1], w[2], w.Length > 3 ? w[3] : null); break;
                case "quit": return;
                default: Console.WriteLine("commands: wait S | key K | tap X Y | click Component Method [arg] | quit"); continue;
            }
            if (!Application.isQuitting)
            {
                Console.WriteLine(Screen());
            }
        }
    }

    public static void Frame()
    {
        Engine.Update();
        DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime);
        Engine.LateUpdate();
    }

    public static void Wait(float seconds)
    {
        // A second always counts as 60 frames here, however long they take: wait 0.5 gives 30
        // frames, and wait 0.005 rounds to none.
        for (int i = (int)Math.Round(seconds * 60); i > 0 && !Application.isQuitting; i--)
        {
            Frame();
        }
    }

    public static void Key(string key)
    {
        // The key is down for exactly one frame and then released, whereas in Unity a key stays
        // down for as long as it is held.
        Input.SetKey(key);
        Frame();
        Input.Clear();
    }

    /// <summary>
    /// Mouse button down at the pixel for one frame, then up for one frame.
    /// </summary>
    public static void Tap(float x, float y)
    {
        Input.SetMouse(true, new Vector3(x, y, 0));
        Frame();
        Input.Clear();
        Frame();
    }

    /// <summary>
    /// What a UI Button wired in the scene does: calls the public method on the scene's component.
    /// </summary>
    public static void Click(string component, string method, string arg = null)
    {
        // Unlike a real button press, nothing checks that a button is shown, active or
        // interactable: the first active component of that type in the scene gets the call, with
        // at most one string argument.
        Type t = typeof(GameManager).Assembly.GetType(component);
        object target = t == null ? null : typeof(Object).GetMethod("FindObjectOfType").MakeGenericMethod(t).Invoke(null, null);
        MethodInfo m = t?.GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
        if (target == null || m == null)
        {
            Console.WriteLine("no " + component + "." + method + " on the screen");
            return;
        }
        m.Invoke(target, arg == null ? null : new object[] { arg });
        Frame();
    }

    /// <summary>
    /// The active panels under the Canvas with their visible texts, and the status line.
    /// </summary>
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < _canvas.childCount; i++)
        {
            Transform p = _canvas.GetChild(i);
            if (p.gameObject.activeSelf)
            {
                sb.Append("[").Append(p.name).Append("]");
                Describe(p, sb);
                sb.AppendLine();
            }
        }
        GameManager g = GameManager.get;
        GameParam d = GameDataManager.gameParam;
        sb.Append("state ").Append(g.CurState).Append(" start ").Append(g.IsStart).Append(" dis ").Append(d.curDis)
            .Append(" suger ").Append(d.curSuger).Append(" pos ").Append(g.RolerContent.transform.position)
            .Append(" super ").Append(g.IsSuper).Append(" fly ").Append(g.IsFly).Append(" bell ").Append(g.IsBell);
        if (g.CurState == 1)
        {
            float size = MapManager.get.CubeSize;
            Vector3 p = g.RolerContent.transform.position;
            sb.Append(" | next L ").Append(TileAt(p + new Vector3(size, 0, size))).Append(" R ").Append(TileAt(p + new Vector3(size, 0, -size)));
        }
        return sb.ToString();
    }

    /// <summary>
    /// The standing tile seen at that place, by its item (Suger, Trap, SP, Big), or hole.
    /// </summary>
    static string TileAt(Vector3 p)
    {
        Transform map = GameManager.get.MapCountent.transform;
        float half = MapManager.get.CubeSize / 2;
        for (int i = 0; i < map.childCount; i++)
        {
            Transform c = map.GetChild(i);
            Vector3 d = c.position - p;
            if (Math.Abs(d.x) < half && Math.Abs(d.z) < half && c.position.y > -5)
            {
                for (int j = 0; j < c.childCount; j++)
                {
                    if (c.GetChild(j).gameObject.activeSelf && c.GetChild(j).name != "Tip")
                    {
                        return c.GetChild(j).name;
                    }
                }
                return "tile";
            }
        }
        return "hole";
    }

    static void Describe(Transform p, StringBuilder sb)
    {
        for (int i = 0; i < p.childCount; i++)
        {
            Transform c = p.GetChild(i);
            Graphic g = c.GetComponent<Graphic>();
            if (!c.gameObject.activeSelf || (g != null && g.color.a <= 0))
            {
                continue;
            }
            Text t = c.GetComponent<Text>();
            sb.Append(" ").Append(c.name).Append(t != null ? "=" + t.text : "");
            Describe(c, sb);
        }
    }

    static GameObject Obj(string name, GameObject parent, bool active = true)
    {
        GameObject o = new GameObject(name);
        if (parent != null)
        {
            o.transform.SetParent(parent.transform);
        }
        o.SetActive(active);
        return o;
    }

    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component, new()
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    static GameObject Mesh(string name, GameObject parent, bool active = true)
    {
        GameObject o = Obj(name, parent, active);
        o.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        return o;
    }

    static Sprite[] Sprites(string name, int count)
    {
        Sprite[] s = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            s[i] = new Sprite();
            s[i].name = name + i;
        }
        return s;
    }

    /// <summary>
    /// Builds the scene under an inactive root, sets the serialized fields as the inspector would,
    /// then activates it, so that Awake runs as in Unity.
    /// </summary>
    public static void Load(GameManager.VersionType store)
    {
        Engine.Reset();
        DOTween.KillAll();
        GameObject root = Obj("Scene", null, false);
        GameObject prefabs = Obj("Prefabs", null, false);

        GameManager gm = Add<GameManager>("GameManager", root);
        gm.curVersionType = store;
        gm.MCamera = Add<Camera>("Main Camera", root);
        gm.BGCamera = Add<Camera>("BG Camera", root);
        gm.SCamera = Add<Camera>("Shot Camera", root);
        gm.LMain = Add<Light>("Directional Light", root);
        gm.RolerContent = Obj("RolerContent", root);
        gm.MapCountent = Obj("MapCountent", root);
        gm.Shadow = Mesh("Shadow", root);
        gm.ROLE_SP = Obj("ROLE_SP", gm.RolerContent);
        gm.Snow = Add<ParticleSystem>("Snow", root).gameObject;
        gm.V2Countent = Obj("V2Countent", root);
        gm.VFX_Suger = Obj("VFX_Suger", prefabs);
        gm.VFX_SP = Obj("VFX_SP", prefabs);
        gm.VFX_Trap = Obj("VFX_Trap", prefabs);
        gm.VFX_Santa = Obj("VFX_Santa", prefabs);
        gm.SugerUI_Pref = Mesh("SugerUI", prefabs);
        gm.GiftBox_Pref = Obj("GiftBox", prefabs);
        Obj("Cube", gm.GiftBox_Pref);
        Add<ParticleSystem>("EX", gm.GiftBox_Pref);
        gm.CoverPref = Obj("Cover", prefabs);
        Mesh("C", Obj("Tip", gm.CoverPref, false));
        Obj("Roler", gm.CoverPref);
        gm.RolerList = new GameObject[24];
        for (int i = 0; i < 24; i++)
        {
            gm.RolerList[i] = Obj("Roler" + i, prefabs);
            Mesh("R", gm.RolerList[i]);
        }

        MapManager map = Add<MapManager>("MapManager", root);
        map.CubePref = Mesh("Cube", prefabs);
        foreach (string item in new string[] { "Suger", "Trap", "SP", "Big", "Tip" })
        {
            Obj(item, map.CubePref, false);
        }
        map.CubeColors = new Color[] { new Color(0.95f, 0.6f, 0.3f), new Color(0.5f, 0.8f, 0.95f), new Color(0.7f, 0.5f, 0.9f), new Color(0.6f, 0.9f, 0.6f) };

        GameObject canvas = Obj("Canvas", root);
        _canvas = canvas.transform;
        GameObject cover = Obj("CoverPanel", canvas, false);
        cover.AddComponent<CanvasGroup>();
        CoverPanel cp = cover.AddComponent<CoverPanel>();
        cp.PlayButton = Obj("PlayButton", cover);
        cp.RolesButton = Obj("RolesButton", cover);
        cp.RolesButton_NewMark = Obj("RolesButton_NewMark", cover);
        cp.PrevButton = Obj("PrevButton", cover);
        cp.NextButton = Obj("NextButton", cover);
        cp.BackButton = Obj("BackButton", cover);

        GameObject over = Obj("OverPanel", canvas, false);
        over.AddComponent<CanvasGroup>();
        OverPanel op = over.AddComponent<OverPanel>();
        op.ShowRolerArr = Sprites("ShowRoler", 24);
        op.ShowCubeArr = Sprites("ShowCube", map.CubeColors.Length);
        op.ScoreText = Add<Text>("ScoreText", over);
        op.BestText = Add<Text>("BestText", over);
        op.SugerText = Add<Text>("SugerText", over);
        op.PlusImage = Add<Image>("PlusImage", over).gameObject;
        op.PlusText = Add<Text>("PlusText", over);
        op.TipImage = Add<Image>("TipImage", over).gameObject;
        op.RolerButton = Obj("RolerButton", over);
        op.RolerButton_NewMark = Obj("RolerButton_NewMark", over);
        op.RankButton = Obj("RankButton", over);
        op.HomeButton = Obj("HomeButton", over);
        op.StarButton = Obj("StarButton", over);
        op.ShareButton = Obj("ShareButton", over);
        op.MediaButton = Obj("MediaButton", over, false);
        op.MediaButton.AddComponent<CanvasGroup>();
        op.MediaText = Add<Text>("MediaText", op.MediaButton);
        op.MediaText.text = "+20";

        gm.GamePanel = Obj("GamePanel", canvas);
        gm.GamePanel.AddComponent<CanvasGroup>();
        gm.GamePanel.AddComponent<BasePanel>();
        gm.TipPanel = Obj("TipPanel", gm.GamePanel);
        foreach (string joy in new string[] { "Joy_A", "Joy_B", "Joy_C", "Joy_D" })
        {
            GameObject j = Obj(joy, gm.TipPanel, false);
            foreach (string part in new string[] { "Left", "Center", "Right" })
            {
                Add<Image>(part, j).gameObject.AddComponent<CanvasGroup>();
            }
        }
        gm.ShotPanel = Obj("ShotPanel", canvas, false);
        Add<Text>("Text", gm.ShotPanel);
        Add<Image>("ShowRoler", gm.ShotPanel);
        Add<Image>("ShowCube", gm.ShotPanel);

        root.SetActive(true);
    }
}
