/*
 * Builds the stage 07 scene in memory and hands back a fresh Manager07 wired to it. Obj is the one
 * place objects are created and registered by name in objects; Add and Tappable build on it, and
 * Tappable also records in colliders the collider of a button under the tap string that button
 * delivers. Public manager fields are assigned directly, while private ones are written by
 * reflection through Serialize. Both dictionaries are static and cleared at the start of Load, so
 * each load replaces the previous scene's names and colliders.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Stage 07's scene, as Unity would load it: a GameObject with Manager07, whose serialized fields hold
/// the scene's named objects. The host and the tests load it.
/// </summary>
public static class Stage07Scene {
    /// <summary>
    /// Every object of the scene by name, hidden ones too.
    /// </summary>
    public static readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

    /// <summary>
    /// A second object with the same name replaces the first in objects, though both were
    /// constructed and so both sit in the GameObject scene list.
    /// </summary>
    static GameObject Obj (string name, bool active = true, GameObject parent = null) {
        GameObject obj = new GameObject(name);
        obj.SetActive(active);
        // With no parent, null reaches SetParent and the object stays at the root.
        obj.transform.SetParent(parent?.transform);
        objects[name] = obj;
        return obj;
    }

    /// <summary>
    /// Adding the component queues any MonoBehaviour in the frame loop whether or not its object is
    /// active, so a hidden component still gets its Start on the next Step.
    /// </summary>
    static T Add<T> (string name, bool active = true) where T : Component, new() {
        return Obj(name, active).AddComponent<T>();
    }

    /// <summary>
    /// The colliders of the buttons that Manager07 turns off, by the tap that they deliver.
    /// </summary>
    public static readonly Dictionary<string, Collider> colliders = new Dictionary<string, Collider>();

    /// <summary>
    /// The key is the whole tap line, for example "OnSt07TableDoc", so Host.Tap can find it by
    /// joining the typed words with single spaces.
    /// </summary>
    static T Tappable<T> (string name, string tap) where T : Component, new() {
        T component = Add<T>(name);
        colliders[tap] = component.gameObject.AddComponent<Collider>();
        return component;
    }

    /// <summary>
    /// Names run from index 0, so Many("Screw", 4, ...) makes Screw0 to Screw3; make decides
    /// whether each is a bare object or a component.
    /// </summary>
    static List<T> Many<T> (string name, int count, System.Func<string, T> make) {
        List<T> list = new List<T>();
        for (int i = 0; i < count; i++) {
            list.Add(make(name + i));
        }
        return list;
    }

    public static Manager07 Load () {
        objects.Clear();
        colliders.Clear();
        // The root stays active because UpscreenShow finds it with GameObject.Find, which matches
        // only objects active in their hierarchy; its children start hidden and are found through
        // Transform.Find, which ignores activity.
        GameObject root = Obj("upscreen");
        string[] upscreens = {
            "Up_Text", "Up_Phone", "UP_Scr10_Table", "item_Scissosrs", "item_Envelope", "Up_Manual_Driver",
            "UP_Scr09_Panel", "UPUP_Scr09_Monitor",
        };
        foreach (string name in upscreens) {
            Obj(name, false, root);
        }
        // Adding Manager07 queues it in the frame loop; its Start, and with it the text table and
        // the fade in, runs on the first Step of Host.Load's Settle.
        Manager07 manager = Add<Manager07>("Manager07");
        GameObject text = Obj("TextWindow", false);
        // TextWindow carries the label itself, so TextObj.obj and TextObj.label belong to one
        // object, hidden at start.
        manager.ui = new GameManager.UIObj {
            tool = new GameManager.ToolObj {
                action = new GameManager.BtnObj { obj = Obj("ActionBtn", false) },
                move = new GameManager.BtnObj { obj = Obj("MoveBtns") },
                bottom = new GameManager.BottomObj { popup_frame = Add<TweenAlpha>("PopupFrame") },
            },
            fade = new GameManager.FadeObj { black = Add<TweenAlpha>("Fade") },
            text = new GameManager.TextObj { obj = text, label = text.AddComponent<UILabel>() },
        };
        manager.screen = new GameManager.ScreenObj {
            blocker = Obj("Blocker", false),
            locations = new List<GameObject> { Obj("05", false), Obj("07") },
        };
        manager.up_screen = new GameManager.UpScreenObj { allblocker = Obj("AllBlocker", false), blocker = Obj("UpBlocker", false) };
        manager.item = new GameManager.ItemObj();
        manager.upscreen = root;
        // StageClear passes this name to SceneManager.LoadScene, which the clear test checks.
        manager.next_scene = "Stage08";
        manager.text_popup = Many("PopUp", 3, name => Add<TweenAlpha>(name, false));
        manager.popup_btn = Obj("PopUpBtn", false);

        SpriteController monitor = Add<SpriteController>("Monitor", false);
        // All eight pictures start hidden; ChangeNum later shows one by index.
        monitor.sprites = Many("Picture", 8, name => Obj(name, false));
        // st07, st07up, st07col and st07tween are private instance fields, so they can only be set
        // through Serialize.
        Serialize(manager, "st07", new Manager07.St07Obj {
            phoneobj = Obj("TablePhone"), itemscissor = Obj("Scissors"),
            docbefore = Obj("DocBefore"), docafter = Obj("DocAfter", false),
            cancelgreen = Obj("CancelGreen", false), cancelred = Obj("CancelRed"),
            backbalck = Add<TweenAlpha>("BackBlack"), sceneback = Add<TweenAlpha>("SceneBack"),
            scenes = Many("Scene", 3, name => Add<TweenAlpha>(name)),
            scr05red = Obj("Scr05Red"), scr05green = Obj("Scr05Green", false),
            scr07red = Obj("Scr07Red"), scr07green = Obj("Scr07Green", false),
            scr07black = Add<TweenAlpha>("Scr07Black"),
        });
        Serialize(manager, "st07up", new Manager07.St07UpObj {
            phoneobj = Obj("UpPhone"), itemscissor = Obj("UpScissors"),
            boxclose = Obj("BoxClose"), boxopen = Obj("BoxOpen", false),
            itemenvelope = Obj("UpEnvelope"), envelopestring = Obj("EnvelopeString"), cancellid = Obj("CancelLid"),
            monitor6off = Obj("Monitor6Off", false), monitor8off = Obj("Monitor8Off", false),
            monitor6btn = Obj("Monitor6Btn", false), monitor8btn = Obj("Monitor8Btn", false),
            monitor8btnup = Obj("Monitor8BtnUp", false),
            monitor6offback = Obj("Monitor6OffBack", false), monitor8offback = Obj("Monitor8OffBack", false),
            panelred = Obj("PanelRed"), panelgreen = Obj("PanelGreen", false),
            monitor = monitor,
            screws = Many("Screw", 4, name => Tappable<TweenAlpha>(name, "OnSt07CancelScrew " + name[^1])),
            tabledoc = Tappable<TweenPosition>("TableDoc", "OnSt07TableDoc"),
            phonelight = Add<Animator>("PhoneLight"), phonelightup = Add<Animator>("PhoneLightUp"),
        });
        Serialize(manager, "st07col", new Manager07.St07ColObj { panelcol = Obj("PanelCol") });
        Serialize(manager, "st07tween", new Manager07.St07TweenObj());
        return manager;
    }

    // Unity fills private [SerializeField] fields the same way.
    static void Serialize (Manager07 manager, string field, object value) {
        // A field name that does not match a private instance field makes GetField return null,
        // and SetValue then throws.
        typeof(Manager07).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, value);
    }
}
