/*
 * Runs stage 07 end to end through Host. xunit makes a new instance for each test, and the field
 * initializer calls Host.Load, so every test starts from a freshly built scene with an empty sound
 * log and a reset frame loop. Taps go through Host.Tap as typed lines, and the checks read object
 * activity, tween directions, animator states, the sound log, the music and the text window,
 * comparing the window with the rows of TextTable.csv. The host, the scene and the audio log are
 * static, so these tests depend on running one after another in this single class.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Stage 07 through the host: a fresh scene for each test (xunit makes a new instance), taps as the
/// host delivers them. One class, so the tests run one after another on the static stand-ins.
/// </summary>
public class Stage07Tests {
    /// <summary>
    /// Back is the tap line; the other constants are sheet names from the text table.
    /// </summary>
    const string Back = "BackBtnAction", Start = "ステージ07開始", Lines = "ステージ07セリフ", Got = "アイテムゲット時St07";
    readonly Manager07 manager = Host.Load();

    static bool On (string name) {
        return Stage07Scene.objects[name].activeSelf;
    }

    // Each name shows; one with a leading '-' is hidden.
    static void Shows (params string[] names) {
        foreach (string name in names) {
            // A name marked with "-" passes only when its object is hidden, an unmarked name only
            // when it shows; the name is the assertion's message.
            Assert.True(On(name.TrimStart('-')) != name.StartsWith("-"), name);
        }
    }

    static void Tap (params string[] taps) {
        foreach (string tap in taps) {
            // Host.Tap returns false only for an unknown method or a wrong argument count; a tap
            // on a button whose collider is off still returns true, so it passes without reaching
            // the manager.
            Assert.True(Host.Tap(tap), tap);
        }
    }

    static string Tween (string name) {
        return Stage07Scene.objects[name].GetComponent<UITweener>().direction;
    }

    static int Played (string sound) {
        // Counts exact "play " entries over the whole log since the load.
        return AudioController.log.Count(s => s == "play " + sound);
    }

    void Says (string sheet, int row) {
        // The trailing comma in the prefix keeps row 1 from matching row 11; the expected text is
        // the third field with its commas kept, split the same way Start splits it.
        string line = File.ReadLines(AppContext.BaseDirectory + "Resources/TextTable.csv").First(l => l.StartsWith(sheet + "," + row + ","));
        Assert.True(manager.ui.text.obj.activeSelf);
        Assert.Equal(line.Split(',', 3)[2], manager.ui.text.label.text);
    }

    // The opening to its end, back in the room.
    static void Opening () {
        // The taps of OpeningChainAdvancesOnBack followed by one more Back.
        Tap(Back, Back, "OnSt07TablePhone", "OnSt07UpTablePhone", Back, Back, Back);
    }

    [Fact]
    public void StartShowsTheOpening () {
        Shows("ActionBtn", "Up_Text");
        // After the load only these two sounds have played, in this order.
        Assert.Equal(new[] { "play buzzer_02", "play incoming" }, AudioController.log);
        Says(Start, 0);
    }

    [Fact]
    public void OpeningChainAdvancesOnBack () {
        float before = FrameLoop.time;
        Tap(Back);
        Assert.Equal("forward", Tween("BackBlack"));
        Shows("Blocker", "-MoveBtns");
        Says(Start, 2);
        // Settle steps 1/30 s frames until no coroutine waits, so a one-second wait finishes
        // between 1 and 1.1 simulated seconds later.
        Assert.InRange(FrameLoop.time - before, 1f, 1.1f);
        Tap(Back);
        Shows("UP_Scr10_Table", "-Up_Text", "-ActionBtn");
        Tap("OnSt07TablePhone", "OnSt07UpTablePhone", Back);
        Shows("Up_Text", "-Up_Phone");
        Says(Start, 11);
        Tap(Back);
        Assert.Equal("stop buzzer_02", AudioController.log.Last());
        Assert.Equal("gameplay", AudioController.music);
    }

    [Fact]
    public void PhoneAnswersOnlyWhileRinging () {
        // Tapping the close-up phone before the table phone is open plays no "take".
        Tap("OnSt07UpTablePhone", Back, Back, "OnSt07TablePhone");
        Assert.Equal(0, Played("take"));
        Shows("Up_Phone", "-UP_Scr10_Table", "-TablePhone", "-UpPhone");
        Tap("OnSt07UpTablePhone");
        // Skip(2) passes over the two sounds from the start.
        Assert.Equal(new[] { "stop incoming", "play take" }, AudioController.log.Skip(2));
        foreach (string light in new[] { "PhoneLight", "PhoneLightUp" }) {
            Assert.Equal("wait", Stage07Scene.objects[light].GetComponent<Animator>().state);
        }
        Says(Start, 4);
        Shows("ActionBtn");
    }

    [Fact]
    public void DocumentOpensOnceAfterThePhone () {
        // A tap on the document before the phone leaves it closed.
        Tap("OnSt07TableDoc");
        Shows("DocBefore");
        // After the phone, two taps on the document give a single "paper" sound.
        Tap("OnSt07TablePhone", "OnSt07TableDoc", "OnSt07TableDoc");
        Assert.Equal(1, Played("paper"));
        Shows("-DocBefore", "DocAfter");
        Assert.Equal("forward", Tween("TableDoc"));
    }

    [Fact]
    public void ScissorsSelectedCutTheEnvelopeString () {
        Tap("OnSt07ItemScissor");
        Shows("item_Scissosrs", "-Scissors", "-UpScissors");
        Says(Got, 0);
        Tap("OnSt07ItemEnvelope");
        Shows("item_Envelope", "-UpEnvelope");
        Says(Got, 2);
        Assert.Equal(new[] { "item_Scissosrs", "item_Envelope" }, manager.item.item_state);
        Tap("OnSt07ItemEnvelopeUp");
        Shows("EnvelopeString");
        // Host.Tap finds ItemSelect among Manager07's public methods declared in GameManager or a
        // subclass, so this inherited method takes a tap like the stage's own.
        Tap("ItemSelect item_Scissosrs", "OnSt07ItemEnvelopeUp");
        Shows("-EnvelopeString");
        Assert.Equal(1, Played("scissors"));
        Assert.Equal(new[] { "item_Envelope" }, manager.item.item_state);
        Says(Lines, 0);
        Tap("OnSt07ItemEnvelopeUp");
        // A further tap on the opened envelope gives the manual and the driver.
        Assert.Equal(new[] { "item_Manual", "item_St07_Driver" }, manager.item.item_state);
        Shows("Up_Manual_Driver", "-item_Envelope");
        Says(Got, 4);
        Tap("OnManual");
        Assert.Equal(1, Played("paper"));
    }

    [Fact]
    public void BoxOpensWithItsSoundAndClosesWithout () {
        Tap("OnSt07Box");
        Shows("BoxOpen", "-BoxClose");
        Tap("OnSt07Box");
        Shows("-BoxOpen", "BoxClose");
        Assert.Equal(1, Played("switchboard_open"));
    }

    [Fact]
    public void ScrewsCountOnceWithTheDriverThenTheLidOpens () {
        Tap("OnSt07ItemScissor", "OnSt07ItemEnvelope", "ItemSelect item_Scissosrs", "OnSt07ItemEnvelopeUp", "OnSt07ItemEnvelopeUp");
        Tap("OnSt07CancelScrew 0");
        // Without the driver selected, a screw is left untouched and its tween never plays.
        Assert.Null(Tween("Screw0"));
        // Tapping screw 0 again adds no driver sound, and the lid stays closed while a screw
        // remains.
        Tap("ItemSelect item_St07_Driver", "OnSt07CancelScrew 0", "OnSt07CancelScrew 0", "OnSt07CancelScrew 1", "OnSt07CancelScrew 2", "OnSt07CancelLid");
        Assert.Contains("item_St07_Driver_u", manager.item.item_state);
        Shows("CancelLid");
        Tap("OnSt07CancelScrew 3");
        Assert.Equal(new[] { "item_Manual" }, manager.item.item_state);
        // Four driver sounds, one for each screw.
        Assert.Equal(4, Played("driver"));
        Assert.Equal("forward", Tween("Screw3"));
        Tap("OnSt07CancelLid");
        Shows("-CancelLid");
        Assert.Equal(1, Played("iron_lid"));
    }

    [Fact]
    public void PanelAndMonitorsFollowTheirSwitches () {
        Tap("OnSt07Panel");
        Says(Lines, 4);
        Tap("CancelInputAfter");
        Says(Lines, 6);
        Tap("OnSt07Panel", "OnSt07MonitorUp 5");
        Shows("UP_Scr09_Panel", "UPUP_Scr09_Monitor", "-Monitor", "Monitor6Off");
        Tap("OnSt07MonitorUp 7");
        Shows("-Monitor", "Monitor8Off");
        Tap("OnSt07PanelMonitor6", "OnSt07PanelMonitor6", "OnSt07PanelMonitor8", "OnSt07PanelMonitor8", "OnSt07MonitorUp 5");
        Assert.Equal(2, Played("tenkey_02"));
        Shows("Monitor", "-Monitor6Off", "-Monitor8Off", "Monitor6Btn", "Monitor6OffBack", "Monitor8Btn", "Monitor8BtnUp", "Monitor8OffBack");
        Tap("OnSt07MonitorUp 7");
        Shows("Monitor");
        Tap("OnSt07MonitorUp 2");
        // Exactly one of the eight pictures shows after choosing monitor 2.
        Assert.Equal(new[] { "Picture2" }, Enumerable.Range(0, 8).Select(i => "Picture" + i).Where(On));
    }

    [Fact]
    public void CancelThenTheScenesPlayOnBack () {
        Opening();
        Tap("CancelInputAfter", Back);
        Shows("CancelGreen", "-CancelRed");
        Assert.Equal(1, Played("clear_green"));
        Says(Lines, 8);
        int[] rows = { 11, 21, 38 };
        for (int i = 0; i < 3; i++) {
            Tap(Back);
            Assert.Equal("forward", Tween("Scene" + i));
            // Each scene after the first reverses the previous one as it plays forward.
            Assert.True(i == 0 || Tween("Scene" + (i - 1)) == "reverse");
            Assert.Null(AudioController.music);
            Says(Lines, rows[i]);
        }
        Assert.Equal("forward", Tween("SceneBack"));
        Assert.Equal(1, Played("scene"));
        Tap(Back);
        // The last Back reverses both the final scene and its backdrop.
        Assert.Equal(new[] { "reverse", "reverse" }, new[] { Tween("Scene2"), Tween("SceneBack") });
        Assert.Equal("gameplay", AudioController.music);
        Assert.Equal("stop scene", AudioController.log.Last());
        Says(Lines, 45);
        Shows("UpBlocker");
        Tap(Back);
        Shows("-UpBlocker");
    }

    [Fact]
    public void DoorInputThenBackClearsTheStage () {
        Opening();
        Tap("EntranceDoorInputAfter");
        Shows("PanelGreen", "-PanelRed");
        Says(Lines, 6);
        float start = FrameLoop.time;
        // Calling BackBtnAction directly skips Settle, so the test steps four simulated seconds by
        // hand to see location 05 showing before the sequence finishes.
        manager.BackBtnAction();
        while (FrameLoop.time < start + 4) {
            FrameLoop.Step(Host.frame);
        }
        Shows("05", "-07");
        Host.Settle();
        Shows("Scr05Green", "-Scr05Red", "Scr07Green", "-Scr07Red", "07", "-05");
        Assert.Equal(3, Played("clear_green"));
        Assert.Equal("forward", Tween("Scr07Black"));
        Assert.Null(AudioController.music);
        Says("ステージ07終了", 0);
        // The next stage is asked for only by the Back after the ending text.
        Assert.Null(SceneManager.loaded);
        Tap(Back);
        Assert.Equal("Stage08", SceneManager.loaded);
    }

    [Fact]
    public void PopUpsPageToTheLastThenReleaseInput () {
        float before = FrameLoop.time;
        Tap("TextPopUpController 0");
        // Opening the first pop-up takes between 1 and 1.1 simulated seconds.
        Assert.InRange(FrameLoop.time - before, 1f, 1.1f);
        Shows("AllBlocker", "PopUp0", "PopUpBtn");
        Assert.Equal("forward", Tween("PopupFrame"));
        Tap("PopUpBackBtn", "PopUpBackBtn");
        Shows("-PopUp1", "PopUp2");
        Tap("PopUpBackBtn");
        Shows("-PopUp2", "-PopUpBtn", "-AllBlocker", "-UpBlocker");
        Assert.Equal("reverse", Tween("PopupFrame"));
        Assert.Equal(3, Played("paper"));
        // Once released, the pop-ups page again from the first.
        Tap("TextPopUpController 0");
        Shows("PopUp0");
    }

    [Fact]
    public void BackClosesWhatIsOnTopThenTheRoomReturns () {
        Opening();
        // After the cancel lines, six Backs leave Up_Text open with the text window closed.
        Tap("CancelInputAfter", Back, Back, Back, Back, Back, Back);
        Shows("Up_Text", "-TextWindow");
        Tap("OnSt07Panel", "OnSt07MonitorUp 2", Back);
        Shows("-UPUP_Scr09_Monitor", "UP_Scr09_Panel");
        Tap(Back);
        // Closing the panel leaves Up_Text below it, so the room stays blocked until the next
        // Back.
        Shows("-UP_Scr09_Panel", "Up_Text", "-MoveBtns", "Blocker");
        Tap(Back);
        Shows("-Up_Text", "MoveBtns", "-Blocker");
    }
}
