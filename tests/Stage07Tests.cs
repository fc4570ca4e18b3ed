using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Stage 07 through the host: a fresh scene for each test (xunit makes a new instance), taps as the
/// host delivers them. One class, so the tests run one after another on the static stand-ins.
/// </summary>
public class Stage07Tests {
    readonly Manager07 manager = Host.Load();

    static bool On (string name) {
        return Stage07Scene.objects[name].activeSelf;
    }

    static void Tap (params string[] taps) {
        foreach (string tap in taps) {
            Assert.True(Host.Tap(tap), tap);
        }
    }

    string Text => manager.ui.text.obj.activeSelf ? manager.ui.text.label.text : null;

    static string Row (string sheet, int row) {
        string line = File.ReadLines(AppContext.BaseDirectory + "Resources/TextTable.csv").First(l => l.StartsWith(sheet + "," + row + ","));
        return line.Split(',', 3)[2];
    }

    [Fact]
    public void StartShowsTheOpening () {
        Assert.True(On("ActionBtn"));
        Assert.Equal(new[] { "play buzzer_02", "play incoming" }, AudioController.log);
        Assert.True(On("Up_Text"));
        Assert.Equal(Row("ステージ07開始", 0), Text);
    }
}
