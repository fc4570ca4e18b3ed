/*
 * Drives stage 07 through an opening phone call, a cancel-panel puzzle, a cutscene in three panels
 * and a clear sequence across two locations. Back-button presses, object taps and input-complete
 * callbacks carry the stage through these steps. Progress lives in the counters opcnt, cancelcnt,
 * scenecnt and clearcnt: BackBtnAction reads and advances them, while handlers such as
 * OnSt07UpTablePhone, CancelInputAfter and EntranceDoorInputAfter set the values the next press
 * expects. Coroutines run the timed parts, and the cutscene ones raise scenecnt only after their
 * animation ends. A separate popup routine pages through text_popup and restores input after the
 * last page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Manager07 : GameManager {
    #region St07 変数

    [Header("St07変数")]
    [SerializeField]
    St07Obj st07;
    /// <summary>
    /// Scene-view objects; its phoneobj and itemscissor have same-named twins in St07UpObj, and the
    /// tap handlers switch both copies off together.
    /// </summary>
    [System.Serializable]
    public class St07Obj {
        public GameObject phoneobj;
        public GameObject itemscissor;
        public GameObject docbefore;
        public GameObject docafter;
        public GameObject cancelgreen;
        public GameObject cancelred;
        public TweenAlpha backbalck;
        public TweenAlpha sceneback;
        /// <summary>
        /// Cutscene panels indexed by scenecnt; the scene coroutines read indexes 0 to 2, so the
        /// list needs at least three entries.
        /// </summary>
        public List<TweenAlpha> scenes;
        public GameObject scr05red, scr05green, scr07red, scr07green;
        public TweenAlpha scr07black;
    }
    [SerializeField]
    St07UpObj st07up;
    [System.Serializable]
    public class St07UpObj {
        public GameObject phoneobj;
        public GameObject itemscissor;
        public GameObject boxclose, boxopen;
        public GameObject itemenvelope;
        public GameObject envelopestring;
        public GameObject cancellid;
        public GameObject monitor6off, monitor8off;
        public GameObject monitor6btn, monitor8btn, monitor8btnup;
        public GameObject monitor6offback, monitor8offback;
        public GameObject panelred;
        public GameObject panelgreen;
        public SpriteController monitor;
        /// <summary>
        /// Screw tweens indexed by the number passed to OnSt07CancelScrew; the lid opens only after
        /// four removals.
        /// </summary>
        public List<TweenAlpha> screws;
        public TweenPosition tabledoc;
        public Animator phonelight;
        public Animator phonelightup;
    }
    [SerializeField]
    St07ColObj st07col;
    [System.Serializable]
    public class St07ColObj {
        public GameObject panelcol;
    }
    [SerializeField]
    St07TweenObj st07tween;
    [System.Serializable]
    public class St07TweenObj {
    }

    /// <summary>
    /// Popup pages shown one at a time, in list order, by TextPopUpController and PopUpBackBtn.
    /// </summary>
    public List<TweenAlpha> text_popup;
    public GameObject popup_btn;


    /// <summary>
    /// Screws removed so far; reaching exactly 4 uses up the driver and unlocks OnSt07CancelLid.
    /// </summary>
    private int screwcnt;
    /// <summary>
    /// Cancel chain: CancelInputAfter sets 1, then back presses move it to 2 (indicator turns
    /// green) and 3 (cutscene starts).
    /// </summary>
    private int cancelcnt;
    /// <summary>
    /// Cutscene step: the scene coroutines raise it from 0 to 4 once their animations finish, and
    /// one more back press sets 5 and re-enables up-screen events.
    /// </summary>
    private int scenecnt;
    /// <summary>
    /// Clear chain: EntranceDoorInputAfter sets 1, a back press runs IClearMove and sets 2, and the
    /// next press sets 3 and starts StageClear.
    /// </summary>
    private int clearcnt;


    private bool ismonitor6on;
    private bool ismonitor8on;

    private bool iscancel;
    private bool isclear;

    /// <summary>
    /// Opening step: Start sets 1, back presses take it to 2 and 3, answering the phone gives 4,
    /// and two more presses end at 6, after which the opening branch does nothing.
    /// </summary>
    private int opcnt;
    /// <summary>
    /// Index of the popup page now on screen; set to 0 again when a popup sequence ends.
    /// </summary>
    private int text_popup_cnt;
    private bool popupcheck;

    #endregion

    // Use this for initialization
    protected override IEnumerator Start () {
        // Base setup finishes first so that ui, screen and the up-screen helpers used below are
        // ready.
        yield return StartCoroutine(base.Start());

        // 工具Actionボタン表示
        ui.tool.action.obj.SetActive(true);

        yield return new WaitForSeconds(0.01f);
        AudioController.Play("buzzer_02");
        AudioController.Play("incoming");
        // Moves opcnt from 0 to 1 so that the first back press takes the opening branch.
        opcnt++;
        UpscreenShow("Up_Text", nameof(upscreen), false);
        TextShow("ステージ07開始", 0, true);
    }
    protected override void StageUpdate () {
    }

    protected override void Gimmic (Transform obj3d = null, Transform obj2d = null) {
        base.Gimmic (obj3d, obj2d);

        // 3d/2d obj名 格納
        string name3d = string.Empty;
        string name2d = string.Empty;
        if (obj3d != null) {
            name3d = obj3d.name;
        }
        if (obj2d != null) {
            name2d = obj2d.name;
        }
    }

    public override void LocationEvent (int screen_num) {
        base.LocationEvent (screen_num);
    }


    public override void TapBtnAction(string text_gimmic = "") {
    }

    /// <summary>
    /// Each press is checked against all four chains in turn, and every chain sitting at a matching
    /// value acts. One press can therefore advance more than one chain. Within a chain only one
    /// branch runs, because its branches are else-ifs on the same counter.
    /// </summary>
    public override void BackBtnAction()
    {
        base.BackBtnAction();
        // 最初の戻る
        if (opcnt == 1) {
            // Example: after Start opcnt is 1, so this press fades to black, sets 2, and IOPFade
            // shows opening text 2 one second later.
            opcnt++;

            ui.tool.move.obj.SetActive(false);
            st07.backbalck.PlayForward();
            screen.blocker.SetActive(true);
            StartCoroutine(IOPFade());
        }
        else if(opcnt == 2) {
            opcnt++;
            UpscreenClose(true);
            UpscreenShow("UP_Scr10_Table", nameof(upscreen), true);
            ui.tool.action.obj.SetActive(false);
        }
        else if(opcnt == 4) {
            // Only OnSt07UpTablePhone raises opcnt from 3 to 4, so this branch follows answering
            // the phone.
            opcnt++;
            UpscreenClose(true);
            UpscreenShow("Up_Text", nameof(upscreen), false);
            TextShow("ステージ07開始", 11, true);
        }
        else if(opcnt == 5) {
            opcnt++;
            AudioController.Stop("buzzer_02", 1.0f);
            AudioController.PlayMusic("gameplay");
        }

        // キャンセルと戻る
        if (cancelcnt == 1) {
            // The press after CancelInputAfter: up-screen events stop and ICancelAfter turns the
            // cancel indicator green.
            cancelcnt++;
            UpEventStop(true);
            StartCoroutine(ICancelAfter());
        }
        else if (cancelcnt == 2) {
            // Starts the cutscene. ISceneMove01 sets scenecnt to 1 about seven seconds later, so
            // the scenecnt checks below still see 0 on this same press.
            cancelcnt++;
            UpscreenClose(true);
            ui.tool.move.obj.SetActive(false);
            screen.blocker.SetActive(true);
            st07.sceneback.PlayForward();
            StartCoroutine(ISceneMove01());
        }

        // These branches leave scenecnt unchanged. Each fades out the current panel, and the
        // coroutine it starts plays the next panel and raises the counter when finished. The
        // screen blocker stays on meanwhile.
        if (scenecnt == 1) {
            UpscreenClose(true);
            ui.tool.move.obj.SetActive(false);
            screen.blocker.SetActive(true);
            st07.scenes[0].PlayReverse();
            StartCoroutine(ISceneMove02());
        }
        else if (scenecnt == 2) {
            UpscreenClose(true);
            ui.tool.move.obj.SetActive(false);
            screen.blocker.SetActive(true);
            st07.scenes[1].PlayReverse();
            StartCoroutine(ISceneMove03());
        }
        else if (scenecnt == 3) {
            UpscreenClose(true);
            ui.tool.move.obj.SetActive(false);
            screen.blocker.SetActive(true);
            st07.scenes[2].PlayReverse();
            StartCoroutine(ISceneEnd());
        }
        else if (scenecnt == 4) {
            // Final cutscene step: re-enables the up-screen events that were stopped on the press
            // that started ICancelAfter.
            scenecnt++;
            UpEventStop(false);
        }

        if (clearcnt == 1) {
            // Runs after EntranceDoorInputAfter; events stay stopped while IClearMove plays.
            clearcnt++;
            UpEventStop(true);
            StartCoroutine(IClearMove());
        }
        else if (clearcnt == 2) {
            clearcnt++;
            StartCoroutine(StageClear());
        }
    }

    #region ExcuteingCoroutine

    /// <summary>
    /// Waits for the backbalck fade started on the same press, then shows opening text 2.
    /// </summary>
    IEnumerator IOPFade() {
        yield return new WaitForSeconds(1.0f);

        // 動画テキスト
        UpscreenShow("Up_Text", nameof(upscreen), false);
        TextShow("ステージ07開始", 2, true);
    }

    /// <summary>
    /// Plays scenes[0], since scenecnt is still 0 here, then sets it to 1 so the next back press
    /// takes the second cutscene branch.
    /// </summary>
    IEnumerator ISceneMove01() {
        AudioController.StopMusic(2.0f);
        yield return new WaitForSeconds(3.5f);
        AudioController.Play("scene");
        st07.scenes[scenecnt].PlayForward();
        yield return new WaitForSeconds(3.5f);
        scenecnt++;
        UpscreenShow("Up_Text", nameof(upscreen), false);
        TextShow("ステージ07セリフ", 11, true);
    }
    
    /// <summary>
    /// Plays scenes[1], then sets scenecnt to 2.
    /// </summary>
    IEnumerator ISceneMove02() {
        yield return new WaitForSeconds(3.5f);
        st07.scenes[scenecnt].PlayForward();
        yield return new WaitForSeconds(3.5f);
        scenecnt++;
        UpscreenShow("Up_Text", nameof(upscreen), false);
        TextShow("ステージ07セリフ", 21, true);
    }
    /// <summary>
    /// Plays scenes[2], then sets scenecnt to 3.
    /// </summary>
    IEnumerator ISceneMove03() {
        yield return new WaitForSeconds(3.5f);
        st07.scenes[scenecnt].PlayForward();
        yield return new WaitForSeconds(3.5f);
        scenecnt++;
        UpscreenShow("Up_Text", nameof(upscreen), false);
        TextShow("ステージ07セリフ", 38, true);
    }
    /// <summary>
    /// Ends the cutscene: sceneback reverses, the scene sound fades out, gameplay music resumes and
    /// scenecnt becomes 4.
    /// </summary>
    IEnumerator ISceneEnd() {
        yield return new WaitForSeconds(3.5f);
        st07.sceneback.PlayReverse();
        AudioController.Stop("scene", 2.0f);
        yield return new WaitForSeconds(3.5f);
        AudioController.PlayMusic("gameplay");
        scenecnt++;
        UpscreenShow("Up_Text", nameof(upscreen), false);
        TextShow("ステージ07セリフ", 45, true);
    }

    /// <summary>
    /// Fades to location 05 and swaps its red object for the green one, then does the same at
    /// location 07. It then fades that screen to black and shows the end text. The move tool is
    /// hidden again after each LocationMove.
    /// </summary>
    IEnumerator IClearMove() {
        yield return new WaitForSeconds(1f);
        UpscreenClose(true);
        ui.tool.move.obj.SetActive(false);
        yield return StartCoroutine(ui.fade.FadeOut(2f));
        LocationMove("05");
        ui.tool.move.obj.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(ui.fade.FadeIn(2f));
        yield return new WaitForSeconds(0.5f);
        AudioController.Play("clear_green");
        st07.scr05red.SetActive(false);
        st07.scr05green.SetActive(true);
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(ui.fade.FadeOut(2f));
        LocationMove("07");
        ui.tool.move.obj.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(ui.fade.FadeIn(3f));
        yield return new WaitForSeconds(0.5f);
        AudioController.Play("clear_green");
        st07.scr07red.SetActive(false);
        st07.scr07green.SetActive(true);
        yield return new WaitForSeconds(1f);
        AudioController.StopMusic(2.0f);
        st07.scr07black.PlayForward();
        yield return new WaitForSeconds(3.5f);
        UpscreenShow("Up_Text", nameof(upscreen), false);
        TextShow("ステージ07終了", 0, true);
    }
    #endregion

    #region St07 イベント

    /// <summary>
    /// Hides the phone in both views. OnSt07TableDoc checks the up-view phone, so it responds only
    /// after this has run.
    /// </summary>
    public void OnSt07TablePhone()
    {
        st07.phoneobj.SetActive(false);
        st07up.phoneobj.SetActive(false);
        UpscreenClose(true);
        UpscreenShow("Up_Phone", nameof(upscreen), true);
        ui.tool.action.obj.SetActive(false);
    }
    public void OnSt07UpTablePhone()
    {
        // Answers only at opcnt 3, the value set by the second back press, and stops the incoming
        // sound started in Start.
        if (opcnt == 3) {
            AudioController.Stop("incoming");
            AudioController.Play("take");
            opcnt++;
            st07up.phonelight.Play("wait");
            st07up.phonelightup.Play("wait");
            TextShow("ステージ07開始", 4, true);
            ui.tool.action.obj.SetActive(true);
        }
    }

    /// <summary>
    /// Works once: it needs the up-view phone hidden first, and it disables its own collider after
    /// starting the tween.
    /// </summary>
    public void OnSt07TableDoc()
    {
        if (!st07up.phoneobj.activeSelf) {
            AudioController.Play("paper");
            st07.docbefore.SetActive(false);
            st07.docafter.SetActive(true);
            st07up.tabledoc.PlayForward();
            st07up.tabledoc.GetComponent<Collider>().enabled = false;
        }
    }

    public void OnSt07ItemScissor() {
        st07.itemscissor.SetActive(false);
        st07up.itemscissor.SetActive(false);
        ItemGet("item_Scissosrs", false, true);
        UpscreenShow("item_Scissosrs", nameof(upscreen), true);
        TextShow("アイテムゲット時St07", 0, true);
    }

    public void OnSt07Box()
    {
        // Flips both objects, so they stay opposite as long as they start that way; the sound
        // plays only on opening.
        st07up.boxclose.SetActive(!st07up.boxclose.activeSelf);
        st07up.boxopen.SetActive(!st07up.boxopen.activeSelf);
        if (st07up.boxopen.activeSelf) {
            AudioController.Play("switchboard_open");
        }
    }

    public void OnSt07ItemEnvelope()
    {
        st07up.itemenvelope.SetActive(false);
        ItemGet("item_Envelope", false, true);
        UpscreenShow("item_Envelope", nameof(upscreen), true);
        TextShow("アイテムゲット時St07", 2, true);
    }
    
    /// <summary>
    /// Has two stages. While the string is present, a tap cuts it only if item_state holds the
    /// scissors' "_u" entry, and the scissors are used up; otherwise nothing happens. Once the
    /// string is gone, a tap trades the envelope for the manual and the driver.
    /// </summary>
    public void OnSt07ItemEnvelopeUp()
    {
        if (st07up.envelopestring.activeSelf) {
            if (item.item_state.Contains("item_Scissosrs_u")) {
                AudioController.Play("scissors");
                ItemUse("item_Scissosrs");
                st07up.envelopestring.SetActive(false);
                TextShow("ステージ07セリフ", 0, true);
            }
        }
        else {
            ItemUse("item_Envelope");
            ItemGet("item_Manual", false, true);
            ItemGet("item_St07_Driver", false, true);
            UpscreenClose(true);
            UpscreenShow("Up_Manual_Driver", nameof(upscreen), true);
            TextShow("アイテムゲット時St07", 4, true);
        }
    }

    public void OnManual()
    {
        AudioController.Play("paper");
    }

    /// <summary>
    /// Needs the driver's "_u" entry. Disabling the screw's collider keeps one index from counting
    /// twice, so screwcnt reaches 4 only after four separate screws.
    /// </summary>
    public void OnSt07CancelScrew(int num)
    {
        if (item.item_state.Contains("item_St07_Driver_u")) {
            AudioController.Play("driver");
            st07up.screws[num].PlayForward();
            st07up.screws[num].GetComponent<Collider>().enabled = false;
            screwcnt++;
            if (screwcnt == 4) {
                ItemUse("item_St07_Driver");
            }
        }
    }

    public void OnSt07CancelLid()
    {
        // Until four screws are out, the tap does nothing.
        if (screwcnt == 4) {
            AudioController.Play("iron_lid");
            st07up.cancellid.SetActive(false);
        }
    }

    /// <summary>
    /// Called when the cancel input is complete. iscancel opens the panel in OnSt07Panel, and
    /// cancelcnt 1 arms the next back press.
    /// </summary>
    public void CancelInputAfter()
    {
        iscancel = true;
        TextShow("ステージ07セリフ", 6, true);
        cancelcnt++;
    }

    IEnumerator ICancelAfter()
    {
        yield return new WaitForSeconds(0.8f);
        UpscreenClose(true);
        ui.tool.move.obj.SetActive(false);
        yield return new WaitForSeconds(0.8f);
        AudioController.Play("clear_green");
        st07.cancelred.SetActive(false);
        st07.cancelgreen.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        UpscreenShow("Up_Text", nameof(upscreen), false);
        TextShow("ステージ07セリフ", 8, true);
    }

    public void OnSt07Panel()
    {
        // Before the cancel input only a hint line appears.
        if (!iscancel) {
            UpscreenShow("Up_Text", nameof(upscreen), false);
            TextShow("ステージ07セリフ", 4, true);
        }
        else {
            UpscreenShow("UP_Scr09_Panel", nameof(upscreen), true);
        }
    }

    public void OnSt07PanelMonitor6()
    {
        // One-shot: the flag stays set after the first tap, so later taps do nothing.
        if (!ismonitor6on) {
            AudioController.Play("tenkey_02");
            ismonitor6on = true;
            st07up.monitor6btn.SetActive(true);
            st07up.monitor6off.SetActive(false);
            st07up.monitor6offback.SetActive(true);
        }
    }

    public void OnSt07PanelMonitor8()
    {
        if (!ismonitor8on) {
            AudioController.Play("tenkey_02");
            ismonitor8on = true;
            st07up.monitor8btn.SetActive(true);
            st07up.monitor8btnup.SetActive(true);
            st07up.monitor8off.SetActive(false);
            st07up.monitor8offback.SetActive(true);
        }
    }

    /// <summary>
    /// The monitor is shown first. For 5 or 7 it is hidden again while the matching switch
    /// (monitor6 for 5, monitor8 for 7) is still off, and that switch's off overlay is shown
    /// instead. Any other number hides both overlays. ChangeNum and the up-screen open run in every
    /// case.
    /// </summary>
    public void OnSt07MonitorUp(int num)
    {
        st07up.monitor.gameObject.SetActive(true);
        switch (num) {
            case 5:
                if (!ismonitor6on) {
                    st07up.monitor.gameObject.SetActive(false);
                    st07up.monitor6off.SetActive(true);
                }
                break;
            case 7:
                if (!ismonitor8on) {
                    st07up.monitor.gameObject.SetActive(false);
                    st07up.monitor8off.SetActive(true);
                }
                break;
            default:
                st07up.monitor6off.SetActive(false);
                st07up.monitor8off.SetActive(false);
                break;
        }
        st07up.monitor.ChangeNum(num);
        UpscreenShow("UPUP_Scr09_Monitor", nameof(upscreen), true);
    }

    /// <summary>
    /// Marks the entrance input as done, swaps the panel to green and sets clearcnt to 1, which
    /// arms the clear branch of BackBtnAction.
    /// </summary>
    public void EntranceDoorInputAfter()
    {
        AudioController.Play("clear_green");
        isclear = true;
        st07up.panelred.SetActive(false);
        st07up.panelgreen.SetActive(true);
        TextShow("ステージ07セリフ", 6, true);
        clearcnt++;
    }

    
    /// <summary>
    /// 指定回数ポップアップテキスト表示
    /// </summary>
    /// <param name="i">表示回数分カウントを入れる</param>
    public void TextPopUpController(int i) {

        // The blocker and UpEventStop both stay on until IPopUpEnd, so no other up-screen input
        // runs during the popup.
        up_screen.allblocker.SetActive(true);
        UpEventStop(true);
        // 表示回数をとる
        text_popup_cnt = i;
        // ポップアップ背景
        ui.tool.bottom.popup_frame.PlayForward();
        // i is the first page index and must be below text_popup.Count. IPopUpText shows the page
        // at text_popup_cnt after a one-second wait for the frame tween.
        StartCoroutine(IPopUpText(i));
    }

    IEnumerator IPopUpText(int num) {
        yield return new WaitForSeconds(1f);
        text_popup[text_popup_cnt].gameObject.SetActive(true);
        popup_btn.SetActive(true);
    }

    /// <summary>
    /// Advances one page per press. Example: with three pages and i 0, two presses show pages 1 and
    /// 2, and the third press reaches 3, equal to Count, so the button hides and IPopUpEnd runs.
    /// </summary>
    public void PopUpBackBtn() {
        AudioController.Play("paper");
        text_popup[text_popup_cnt].gameObject.SetActive(false);
        text_popup_cnt++;
            if (text_popup_cnt == text_popup.Count) {
                popup_btn.SetActive(false);
                StartCoroutine(IPopUpEnd());
            }
            else {
                text_popup[text_popup_cnt].gameObject.SetActive(true);
            }
    }

    /// <summary>
    /// Reverses the frame, then lifts the blocker, re-enables events and sets the page index back
    /// to 0.
    /// </summary>
    IEnumerator IPopUpEnd() {
        yield return new WaitForSeconds(0.5f);
        ui.tool.bottom.popup_frame.PlayReverse();
        yield return new WaitForSeconds(1f);
        up_screen.allblocker.SetActive(false);
        UpEventStop(false);
        text_popup_cnt = 0;
    }

    #endregion
}
