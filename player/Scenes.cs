// The scenes, built in code as Unity would load them: one root object named Canvas holding the scene's script,
// each of its serialized fields filled with an object named after the field (array items Field[i]), the
// objects of game-script fields filled in turn. The tables below hold what a scene file would: array lengths,
// numbers and curves, panels hidden until the scripts show them, extra components and parents.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene in code from the scene scripts' own fields. Register hands EngineHost one
/// builder per scene name. Canvas&lt;T&gt; adds a Main Camera and a root Canvas holding the script,
/// then Fill gives each public field of a Unity type a new child object named after the field.
/// Child fills any game script it adds in the same way, and the moves listed in Parents run last.
/// The tables, keyed Type.Field, supply what reflection cannot know. Path, Named, Find and Below
/// give objects slash-separated names, with #n for repeated sibling names, and Player uses them to
/// find the objects named in typed commands.
/// </summary>
public static class Scenes
{
    // As many items as the scripts index; arrays not named here have three.
    private static readonly Dictionary<string, int> Lengths = new Dictionary<string, int>
    {
        { "CompanyLogo_GUI.Image_CompanyLogo", 2 }, { "Panel_DownloadPanel.ProgressCat", 7 },
        { "Page_Stage.Button_Shop_help", 2 }, { "Page_Stage.DLCFlow_Object", 2 }, { "Page_Shop.FailFlow_Object", 4 },
        { "FooterMenu.BubbleWindow", 4 }, { "FooterMenu.Icon_keys", 4 }, { "ChallengeMode.Btn_Modes", 5 },
        { "DailyPanel.Icon_Daily", 7 }, { "DailyPanel.Icon_Day", 7 }, { "DailyPanel.IconDayWord", 7 }, { "DailyPanel.confim", 7 },
        { "DailyPanel.IconProps_1", 2 }, { "DailyPanel.IconProps_2", 2 }, { "DailyPanel.IconProps_3", 2 },
        { "Page_GamePlay.Check_Pictures", 2 }, { "Page_GamePlay.Seeds", 5 }, { "Page_GamePlay.Hearts", 5 },
        { "Anima_CountDown.Sprite_Countdown", 4 }
    };

    /// <summary>
    /// Each value is assigned as it stands, so its boxed type must be the field's exact type (a
    /// float for a float field). These values, and the linear curve given to every AnimationCurve
    /// field, replace whatever the field already held, because Fill applies them before its Skip
    /// and already-set checks.
    /// </summary>
    private static readonly Dictionary<string, object> Numbers = new Dictionary<string, object>
    {
        { "TweenScale.AnimePlayTime", 0.3f }, { "TweenScale.To", Vector3.one },
        { "Anima_CountDown.PlayLength", 0.5f }, { "Anima_CountDown.AnimePlay_Speed", 1f },
        { "Icon_Error_Script.AnimeTimeLength", 0.3f }, { "Icon_Error_Script.AnimePlay_Speed", 1f }
    };

    // Hidden when the scene loads, by type: its fields.
    private static readonly Dictionary<string, string> Hidden = new Dictionary<string, string>
    {
        { "CompanyLogo_GUI", "Image_CompanyLogo messagelayer" },
        { "Panel_DownloadPanel", "Slider_DownloadProgress ProgressCat" },
        { "Page_Title", "Btn_Guest_Login Btn_Facebook_Login Btn_Start messageLayer" },
        { "Page_Stage", "mStageLayer SetupPanel dailypanel loadingPanel messagepanel sharePanel FailFlow_Object DLCFlow_Object BuyDLC_Window Window_ChallengeMode C_SaveTime" },
        { "PackLayer", "LockImage Image_AllStar Image_AllStar_Hard Image_ChMode01 Image_ChMode02 Image_ChMode03" },
        { "FooterMenu", "Background" },
        { "SetupPanel", "Window_Cast" },
        { "DailyPanel", "confim Btn_exit" },
        { "StageLayer", "Image_StarTop Image_StarMid Image_StarButtom mask_image" },
        { "Page_Shop", "Window_AskPanel loadingPanel messagepanel PurchasePanel FailFlow_Object DLCFlow_Object" },
        { "PurchasePanel", "AskHelpReword" },
        { "Page_GamePlay", "CountDownPanel PausePanel ResultPanel loadingPanel getHintPanel GameOverViewAdsPanel massagePanel Window_ItemPanel Icon_Item Icon_Clock FailFlow_Object NoviceTeachingPanel" },
        { "ResultLayer", "WinScreen LoseScreen Challenge_WinPanel Challenge_LosePanel FailFlow" }
    };

    // Components the scripts find beside a field's own.
    private static readonly Dictionary<string, Type[]> Extra = new Dictionary<string, Type[]>
    {
        { "Page_Stage.SetupPanel", new[] { typeof(SetupPanel) } }, { "Page_Stage.dailypanel", new[] { typeof(DailyPanel) } },
        { "StageLayer.Btn_EnterGame", new[] { typeof(Button_Stage) } },
        { "Page_Shop.Window_AskPanel", new[] { typeof(PuzzleClipBuyingPanel) } }, { "Page_Shop.PurchasePanel", new[] { typeof(PurchasePanel) } },
        { "Page_GamePlay.Window_ItemPanel", new[] { typeof(ItemSelectPanel) } }, { "Page_GamePlay.Clock", new[] { typeof(AudioSource) } },
        { "Page_GamePlay.Seeds", new[] { typeof(SeedsAnimation) } }, { "Page_GamePlay.Hearts", new[] { typeof(HeartAnimation) } },
        { "Page_GamePlay.Check_Pictures", new[] { typeof(BoxCollider2D), typeof(ErrorPointClick) } }
    };

    // Fields that name a component of the script's own object.
    private static readonly HashSet<string> Own = new HashSet<string>
    {
        "Button_Stage.Button_Self", "PuzzleClip.Btn_Self", "Anima_CountDown.Image_Self", "Icon_Error_Script.Sprite_Self", "ChallengeMode.Window_ChallengeMode"
    };

    // Fields the scripts set themselves.
    private static readonly HashSet<string> Skip = new HashSet<string> { "ErrorPointClick.ClickRange", "PuzzleClipBuyingPanel.Current_Select_Object", "Page_Shop.Prefab_Books" };

    // Objects placed inside another one (a window, a guide) rather than under their script: parent, then children.
    private static readonly Dictionary<string, string> Parents = new Dictionary<string, string>
    {
        { "FooterMenu/Background", "Icon_Menu Button_Setting Button_Post Button_Invite Btn_FB Btn_Acihs FooterMenu1" },
        { "FailFlow_Object[0]", "Button_Shop_help[0]" }, { "DLCFlow_Object[0]", "Button_Shop_help[1]" }, { "DLCFlow_Object[1]", "Btn_NextPage_Help" },
        { "BuyDLC_Window", "BuyDLC_Panel Btn_GoBuyDLC Btn_CloseBuyDLC" },
        { "Image_ChMode01", "Btn_Image_ChMode01_OK" }, { "Image_ChMode02", "Btn_Image_ChMode02_OK" },
        { "Window_Cast", "Btn_CloseCast Image_Cast" },
        { "FailFlow_Object[2]", "Btn_Close_help" }, { "FailFlow_Object[3]", "Btn_Back_help" },
        { "AskHelpReword", "Image_Background_AskHelpReward Btn_WatchReward Btn_CancelWatch" },
        { "NoviceTeachingPanel", "Text_taps" },
        { "WinScreen", "Star[0] Star[1] Star[2] WinButton_Next WinButton_Replay WinButton_BackStage Icon_WinStar Icon_Book_Win Icon_Shine" },
        { "LoseScreen", "LoseButton_Replay LoseButton_BackStage Icon_Book_Lose Icon_LoseStar" },
        { "Challenge_WinPanel", "ChallengeStar[0] ChallengeStar[1] ChallengeStar[2] Btn_ChallengeWinNext Btn_ChallengeWinReplay Btn_ChallengeWinBackStage TimeText ContentText" },
        { "Challenge_LosePanel", "Btn_ChallengeLostReplay Btn_ChallengeLostBackStage TimeLostText" }
    };

    /// <summary>
    /// Each builder is handed to EngineHost under the scene name that LoadScene and the --scene
    /// option take.
    /// </summary>
    public static void Register()
    {
        EngineHost.AddScene("CompanyLogo", () => Canvas<CompanyLogo_GUI>());
        EngineHost.AddScene("LoadingScene", () => Canvas<LoadingSceneManager>());
        EngineHost.AddScene("Title", () => Canvas<Page_Title>());
        EngineHost.AddScene("Stage", () => Canvas<Page_Stage>());
        // Prefab_Books is listed in Skip, so Fill leaves it empty; this assignment then puts in a
        // prefab carrying a filled PuzzleClip once the page is built.
        EngineHost.AddScene("shop", () => Canvas<Page_Shop>().Prefab_Books = Prefab<PuzzleClip>("Prefab_Books"));
        EngineHost.AddScene("GamePlay", GamePlay);
        EngineHost.AddScene("Testing", () => Canvas<Testing>());
        EngineHost.AddScene("IAP", () => Canvas<IAPUI>());
    }

    // The two pictures, each with its five difference items, and the prefab of the X shown on a miss.
    private static void GamePlay()
    {
        // Check_Pictures has two items by Lengths, and Extra gives each a BoxCollider2D and an
        // ErrorPointClick, which is why GetComponent<BoxCollider2D> below finds one.
        Page_GamePlay page = Canvas<Page_GamePlay>();
        for (int p = 0; p < 2; p++)
        {
            Image picture = page.Check_Pictures[p];
            // The two pictures get distinct names so commands can tell them apart: the top one
            // sits at y 260, the bottom one at -260, and each has a 640 by 480 collider.
            picture.name = p == 0 ? "Picture_Top" : "Picture_Bottom";
            picture.transform.localPosition = new Vector3(0, p == 0 ? 260 : -260, 0);
            picture.GetComponent<BoxCollider2D>().size = new Vector2(640, 480);
            for (int i = 1; i <= 5; i++)
            {
                // Each picture gets five items, ErrorPoint1_Item to ErrorPoint5_Item, each with
                // its own collider, an ErrorPointClick that Child fills, and an IconRight child.
                GameObject item = Child(picture.transform, "ErrorPoint" + i + "_Item", typeof(BoxCollider2D), typeof(ErrorPointClick));
                Child(item.transform, "IconRight");
            }
        }
        EngineHost.AddResource("Icon/Icon_Error", Prefab<Icon_Error_Script>("Icon_Error"));
    }

    private static T Canvas<T>() where T : MonoBehaviour
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        T page = new GameObject("Canvas").AddComponent<T>();
        Fill(page);
        // These moves run for every scene, and a key or child that the current scene lacks gives
        // null and is passed over. Find searches hidden objects too and matches the end of a path,
        // so FailFlow_Object[0] finds the first object of that name at any depth. A child moved
        // under a hidden parent stays out of Show and the command lookups until that parent is
        // shown.
        foreach (KeyValuePair<string, string> parent in Parents)
        {
            Transform to = Find(page.transform, parent.Key);
            foreach (string child in parent.Value.Split(' '))
            {
                Transform moved = to == null ? null : Find(page.transform, child);
                if (moved != null) moved.SetParent(to);
            }
        }
        return page;
    }

    private static GameObject Prefab<T>(string name) where T : MonoBehaviour
    {
        // The object is made with no parent, so it does not sit under Canvas; EngineHost.Prefab
        // receives it already filled.
        return EngineHost.Prefab(Child(null, name, typeof(T)));
    }

    private static GameObject Child(Transform parent, string name, params Type[] types)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        // Every object starts with an Image, so an Image field, or a later request for an Image,
        // reuses this one instead of adding a second.
        go.AddComponent<Image>();
        foreach (Type type in types)
        {
            // Types already present are not added twice. An added game script is filled at once,
            // so the tree grows depth first through the script fields.
            if (go.GetComponent(type) == null)
            {
                Component c = go.AddComponent(type);
                if (c is MonoBehaviour) Fill(c);
            }
        }
        return go;
    }

    private static void Fill(Component owner)
    {
        // A key is the simple type name plus the field name, for example Page_GamePlay.Seeds; only
        // public instance fields are seen.
        string type = owner.GetType().Name;
        string hidden;
        Hidden.TryGetValue(type, out hidden);
        foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            string key = type + "." + field.Name;
            Type item = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
            // Hiding applies to the field's own object, or to every item when the field is an
            // array.
            bool hide = hidden != null && hidden.Split(' ').Contains(field.Name);
            object value = field.FieldType == typeof(AnimationCurve) ? AnimationCurve.Linear(0, 0, 1, 1) : null;
            if (value != null || Numbers.TryGetValue(key, out value))
            {
                field.SetValue(owner, value);
            }
            else if (Skip.Contains(key) || !typeof(UnityEngine.Object).IsAssignableFrom(item) || field.GetValue(owner) != null)
            {
                // Three kinds of field are left alone: those named in Skip, those not of a Unity
                // object type (numbers, strings, lists), and those that already hold a value, such
                // as one set by an initializer.
                continue;
            }
            else if (Own.Contains(key))
            {
                // An Own field reuses the component already on the script's own object, or adds
                // one there, instead of making a child. For example, Button_Stage.Button_Self gets
                // the Button beside the Button_Stage.
                field.SetValue(owner, owner.GetComponent(item) ?? owner.gameObject.AddComponent(item));
            }
            else if (field.FieldType.IsArray)
            {
                int length;
                // The length comes from Lengths, else three: DailyPanel.Icon_Daily gets seven
                // items, named Icon_Daily[0] to Icon_Daily[6]. An item type that Make cannot build
                // leaves the items null.
                Array items = Array.CreateInstance(item, Lengths.TryGetValue(key, out length) ? length : 3);
                for (int i = 0; i < items.Length; i++) items.SetValue(Make(owner, item, field.Name + "[" + i + "]", key, hide), i);
                field.SetValue(owner, items);
            }
            else
            {
                field.SetValue(owner, Make(owner, item, field.Name, key, hide));
            }
        }
    }

    // An object for a field: the GameObject, its Transform or the component of the field's type.
    private static object Make(Component owner, Type type, string name, string key, bool hide)
    {
        // A Unity object type that is neither a component nor a GameObject, such as an asset, gets
        // null, and the field stays empty.
        if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)) return null;
        Type[] extra;
        List<Type> types = new List<Type>();
        // A GameObject field asks for no type here, so its object carries only the Image and any
        // Extra types. For a Transform field, Child finds the existing Transform and adds nothing.
        if (typeof(Component).IsAssignableFrom(type)) types.Add(type);
        if (Extra.TryGetValue(key, out extra)) types.AddRange(extra);
        GameObject go = Child(owner.transform, name, types.ToArray());
        // The object is deactivated only after Child returns, so any nested scripts are already
        // filled; everything below it is then inactive in the hierarchy.
        if (hide) go.SetActive(false);
        return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
    }

    // The object at a path (or the end of one) below root; names repeated among siblings are told apart by #n.
    public static Transform Find(Transform root, string path)
    {
        // The search goes depth first from root and includes hidden objects, so the first match in
        // hierarchy order wins.
        return Below(root, false).FirstOrDefault(t => Named(t, path));
    }

    public static bool Named(Transform t, string path)
    {
        string full = Path(t);
        // The slash keeps suffix matches to whole names: Btn_Start matches Canvas/Btn_Start but
        // not Canvas/XBtn_Start.
        return full == path || full.EndsWith("/" + path);
    }

    public static IEnumerable<Transform> Below(Transform root, bool activeOnly)
    {
        // With activeOnly set, an inactive object ends the walk for its whole subtree. Otherwise
        // every object is yielded, each parent before its children, and children in index order.
        if (activeOnly && !root.gameObject.activeInHierarchy) yield break;
        yield return root;
        for (int i = 0; i < root.childCount; i++)
        {
            foreach (Transform t in Below(root.GetChild(i), activeOnly)) yield return t;
        }
    }

    public static string Path(Transform t)
    {
        // A root object counts the scene's roots from EngineHost.Scene as its siblings; any other
        // object counts its parent's children.
        List<Transform> siblings = t.parent == null ? EngineHost.Scene.Select(go => go.transform).ToList() : Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild).ToList();
        // Only same-named siblings before this one are counted, so three siblings named Star
        // become Star, Star#2 and Star#3.
        int same = siblings.TakeWhile(s => s != t).Count(s => s.name == t.name);
        string name = same == 0 ? t.name : t.name + "#" + (same + 1);
        // The names are joined with slashes from the root down to this object.
        return t.parent == null ? name : Path(t.parent) + "/" + name;
    }
}
