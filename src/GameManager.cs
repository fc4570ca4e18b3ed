/*
 * Base for the stage managers: keeps the scene references assigned from outside and the helpers
 * that stages and buttons call. Start fills texts from the TextTable resource, keyed "sheet,row",
 * before fading in; Update hands every frame to StageUpdate. Open up-screens form a stack in
 * upscreen_open, where UpscreenShow pushes and hides the movement buttons and UpscreenClose pops
 * and brings the room back once the stack is empty. Items are names in item_state, with the
 * selected one suffixed "_u"; ItemSelect moves that suffix and ItemUse removes either form.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 各ステージManagerの基底。The scene sets the fields; the buttons call the public methods.
/// </summary>
public abstract class GameManager : MonoBehaviour {
    #region 変数

    [Header("共通")]
    public UIObj ui;
    [System.Serializable]
    public class UIObj {
        public ToolObj tool;
        public FadeObj fade;
        public TextObj text;
    }
    [System.Serializable]
    public class ToolObj {
        public BtnObj action;
        public BtnObj move;
        public BottomObj bottom;
    }
    [System.Serializable]
    public class BtnObj {
        public GameObject obj;
    }
    [System.Serializable]
    public class BottomObj {
        public TweenAlpha popup_frame;
    }
    [System.Serializable]
    public class FadeObj {
        public TweenAlpha black;

        /// <summary>
        /// Duration is set before playing so the tween and the wait both last the given seconds; a
        /// caller yielding on StartCoroutine of this routine resumes only after that wait.
        /// </summary>
        public IEnumerator FadeOut (float seconds) {
            black.duration = seconds;
            black.PlayForward();
            yield return new WaitForSeconds(seconds);
        }

        public IEnumerator FadeIn (float seconds) {
            black.duration = seconds;
            black.PlayReverse();
            yield return new WaitForSeconds(seconds);
        }
    }
    [System.Serializable]
    public class TextObj {
        public GameObject obj;
        public UILabel label;
    }

    public ScreenObj screen;
    [System.Serializable]
    public class ScreenObj {
        public GameObject blocker;
        // 場所ごとのobj、名前は場所番号
        public List<GameObject> locations;
    }

    public UpScreenObj up_screen;
    [System.Serializable]
    public class UpScreenObj {
        public GameObject allblocker;
        public GameObject blocker;
    }

    public ItemObj item;
    [System.Serializable]
    public class ItemObj {
        // 選択中のアイテムは名前 + "_u"
        public List<string> item_state = new List<string>();
    }

    // 拡大画面の親、名前は"upscreen"
    public GameObject upscreen;
    public string next_scene;

    // 開いている拡大画面、最後が一番上
    private readonly List<GameObject> upscreen_open = new List<GameObject>();
    // "シート,行" → テキスト
    private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

    #endregion

    /// <summary>
    /// The whole table is read before the first yield, so texts is complete before any stage code
    /// yields or shows a line; TextShow indexes texts directly and throws on a missing key.
    /// </summary>
    protected virtual IEnumerator Start () {
        // テキスト表読み込み
        foreach (string line in Resources.Load<TextAsset>("TextTable").text.Split('\n')) {
            // Trim drops a trailing carriage return, and the limit of 3 keeps commas inside the
            // text: "sheet,4,a, b" gives "sheet", "4" and "a, b"; lines with fewer than three
            // fields are skipped, and a repeated key keeps the later line.
            string[] cols = line.Trim().Split(',', 3);
            if (cols.Length == 3) {
                texts[cols[0] + "," + cols[1]] = cols[2];
            }
        }
        yield return StartCoroutine(ui.fade.FadeIn(1f));
    }

    /// <summary>
    /// Update itself is not virtual; each stage's per-frame work goes in StageUpdate.
    /// </summary>
    protected void Update () {
        StageUpdate();
    }

    protected abstract void StageUpdate ();

    protected virtual void Gimmic (Transform obj3d = null, Transform obj2d = null) {
    }

    public virtual void LocationEvent (int screen_num) {
    }

    public virtual void TapBtnAction (string text_gimmic = "") {
    }

    /// <summary>
    /// 戻る: closes the text window when it shows, else the up-screen shown last.
    /// </summary>
    public virtual void BackBtnAction () {
        if (ui.text.obj.activeSelf) {
            ui.text.obj.SetActive(false);
        }
        else {
            // Passing false closes only the topmost up-screen.
            UpscreenClose(false);
        }
    }

    /// <summary>
    /// Shows the child name of the object named root on top of the open up-screens. isevent false
    /// stops the taps on them.
    /// </summary>
    protected void UpscreenShow (string name, string root, bool isevent) {
        // Throws when no active object is named root or when root has no direct child with that
        // name.
        GameObject obj = GameObject.Find(root).transform.Find(name).gameObject;
        // An up-screen that is already open is not added again, so showing it a second time leaves
        // its place in the stack as it was.
        if (!upscreen_open.Contains(obj)) {
            upscreen_open.Add(obj);
        }
        obj.SetActive(true);
        ui.tool.move.obj.SetActive(false);
        // isevent false turns the up-screen blocker on.
        UpEventStop(!isevent);
    }

    /// <summary>
    /// Closes every open up-screen when all is true, else the one shown last. With none left, the
    /// room view is back.
    /// </summary>
    protected void UpscreenClose (bool all) {
        // Pops from the end of the list; with all false the loop stops after one, and on an empty
        // list nothing is closed but the room is still restored below.
        while (upscreen_open.Count > 0) {
            GameObject top = upscreen_open[upscreen_open.Count - 1];
            top.SetActive(false);
            upscreen_open.Remove(top);
            if (!all) {
                break;
            }
        }
        // With Up_Text under UP_Scr09_Panel, the first close leaves Up_Text open, so the movement
        // buttons stay hidden; the second empties the list, shows them and hides the room blocker.
        if (upscreen_open.Count == 0) {
            ui.tool.move.obj.SetActive(true);
            screen.blocker.SetActive(false);
        }
    }

    protected void UpEventStop (bool stop) {
        up_screen.blocker.SetActive(stop);
    }

    protected void TextShow (string sheet, int row, bool flag) {
        // The key joins sheet and row with a comma, so ("ステージ07開始", 0) reads "ステージ07開始,0".
        ui.text.label.text = texts[sheet + "," + row];
        ui.text.obj.SetActive(true);
    }

    protected void ItemGet (string name, bool flag1, bool flag2) {
        // The plain name is appended after those held, and an item already in the list is added
        // again.
        item.item_state.Add(name);
    }

    protected void ItemUse (string name) {
        // Removing both forms takes the item away whether or not it was selected; each Remove
        // drops only the first match.
        item.item_state.Remove(name);
        item.item_state.Remove(name + "_u");
    }

    /// <summary>
    /// アイテム欄のボタン: the held item becomes the selected one, and any other goes back to its plain name.
    /// </summary>
    public void ItemSelect (string name) {
        List<string> state = item.item_state;
        // Only a plain held name is found: an item that is already selected is stored with "_u",
        // so selecting it again returns with nothing changed.
        int index = state.IndexOf(name);
        if (index < 0) {
            return;
        }
        // Stripping suffixes keeps the order, so index stays valid: [item_Scissosrs_u,
        // item_Envelope] with "item_Envelope" becomes [item_Scissosrs, item_Envelope_u].
        for (int i = 0; i < state.Count; i++) {
            if (state[i].EndsWith("_u")) {
                state[i] = state[i].Substring(0, state[i].Length - 2);
            }
        }
        state[index] = name + "_u";
    }

    protected void LocationMove (string num) {
        // num must match a location's name, as in "05"; when none matches, every location is
        // hidden.
        foreach (GameObject location in screen.locations) {
            location.SetActive(location.name == num);
        }
        ui.tool.move.obj.SetActive(true);
        // int.Parse("05") gives 5 for LocationEvent; a non-numeric num throws here, after the
        // locations have already switched.
        LocationEvent(int.Parse(num));
    }

    protected IEnumerator StageClear () {
        // Yielding on the fade coroutine delays the scene load until its one-second wait is over.
        yield return StartCoroutine(ui.fade.FadeOut(1f));
        SceneManager.LoadScene(next_scene);
    }
}
