/*
 * Drives the game through menu clicks and setting changes, then checks dumped windows, the save
 * file and audio volumes. Covered are pausing with Escape, settings kept across a second run, a
 * gallery built from the save's ending flags, the guide's hints, music fades, and sound scaled by
 * distance.
 */
using System.IO;
using System.Linq;
using Xunit;

public class MenuTests
{
    const string Setting = "GameRoot/Canvas/SettingWnd/";

    [Fact]
    public void EscapePausesAndSavedSettingsAreKeptAcrossARestartAndExitEndsTheProgram()
    {
        string save = Run.NewSaveDir();
        string output = Run.Game(Run.Play + "; tap Escape; dump MapRoot/Student; wait 1; dump MapRoot/Student"
            + $"; click {Setting}Menu/Buttons/Setting; set {Setting}Setting/Items/Music/Slider 0.3; set {Setting}Setting/Items/ShowMode/Dropdown 1"
            + $"; click {Setting}Setting/Buttons/Save; click {Setting}Menu/Buttons/Resume; wait 1; dump MapRoot/Student", 1, save);
        var students = Run.Outputs(output, "dump MapRoot/Student");
        // The two Student dumps taken a second apart while paused must match, and they differ once
        // Resume is clicked.
        Assert.Equal(students[0], students[1]);
        Assert.NotEqual(students[1], students[2]);
        Assert.Contains("\"V_Music\": 0.3", File.ReadAllText(Path.Combine(save, "ArchivesData_SO.json")));

        // The second run reuses the same save folder, so the slider and dropdown values it dumps
        // come from the file written by Save.
        output = Run.Game($"wait 1; click GameRoot/Canvas/FrontWnd/Setting; click {Setting}Menu/Buttons/Setting; dump {Setting}Setting/Items; click {Setting}Setting/Buttons/Back; click {Setting}Menu/Buttons/Exit; wait 1; dump", 1, save);
        Assert.Contains("Slider x=0 value=0.3", output);
        Assert.Contains("Dropdown x=0 value=1", output);
        // Exit ends the program before the last wait is over, so the final dump prints nothing.
        Assert.Empty(Run.Outputs(output, "dump"));
    }

    [Fact]
    public void TheGalleryLightsOnlyTheEndingsInTheSave()
    {
        string save = Run.NewSaveDir();
        // A save that holds only the end flags: the sixth is true and the rest are false.
        File.WriteAllText(Path.Combine(save, "ArchivesData_SO.json"), "{\"end\": [false, false, false, false, false, true]}");
        string output = Run.Game("wait 1; click GameRoot/Canvas/FrontWnd/Gallery; dump GameRoot/Canvas", 1, save);
        string canvas = Run.After(output, "dump GameRoot/Canvas");
        Assert.DoesNotContain("FrontWnd", canvas);
        // End4 stands for a false flag, so its picture is grey and locked. End5, the true sixth
        // flag, shows a picture line with no colour and no lock under it.
        Assert.Contains("End4 x=0\n        Picture x=0 color=RGBA(0.500, 0.500, 0.500, 1.000)\n          Lock x=0", canvas);
        Assert.Contains("End5 x=0\n        Picture x=0\n", canvas);
    }

    [Fact]
    public void TheGuideLeadsToEachPointShowsItsHintAndMovesOnWhenItsCheckPasses()
    {
        string output = Run.Game(Run.Play + "; dump MapRoot/Student/Guide(Clone); down D; wait 12.7; up D; wait 1; dump GameRoot/Canvas/GuideWnd"
            + "; tap S; wait 4; dump GameRoot/Canvas/GuideWnd; down A; wait 0.7; up A; wait 0.5; down S; wait 2; up S; wait 5; dump GameRoot/Canvas/GuideWnd");
        Assert.Contains("Guide(Clone) x=107.21", output);
        var hints = Run.Outputs(output, "dump GameRoot/Canvas/GuideWnd");
        Assert.Contains("Hint3 x=0", hints[0]);
        Assert.Contains("Text x=0 \"点按扔出货币\n雇佣学生\"", hints[0]);
        Assert.Contains("Hint0 x=0", hints[1]);
        Assert.DoesNotContain("Hint3", hints[1]);
        // Once the school is paid, the main-school upgrade hint no longer shows in the guide
        // window.
        Assert.DoesNotContain("升级主校区", hints[2]);
    }

    [Fact]
    public void MenuMusicFadesInAndTheBattleFadesItOutForItsOwn()
    {
        var music = Run.Outputs(Run.Game("wait 1; dump GameRoot/AudioManager; wait 5; dump GameRoot/AudioManager; click GameRoot/Canvas/FrontWnd/Play; wait 6; dump GameRoot/AudioManager"), "dump GameRoot/AudioManager");
        // One second in, the menu music is still fading in at about 0.1. By 6 s it reaches 0.8,
        // and 6 s after Play only the battle track plays, at 0.5.
        Assert.Matches(@"playing=Signal of Abydos@Music:0\.1\d", music[0]);
        Assert.Contains("playing=Signal of Abydos@Music:0.8", music[1]);
        Assert.DoesNotContain("Signal of Abydos", music[2]);
        Assert.Contains("playing=Water Drop@Music:0.5", music[2]);
        // Play at once, while the menu music still fades in: the idle source's fade-out does not stop the battle's music
        Assert.Contains("playing=Water Drop@Music", Run.After(Run.Game(Run.Play + "; wait 1; dump GameRoot/AudioManager"), "dump"));
    }

    [Fact]
    public void ASoundWithSpaceFadesWithItsDistanceFromTheCamera()
    {
        // the night's first alarm sounds at the left flag (x 138), 8.88 from the camera on the player (x 146.88): 1 - 8.88 * 2 / 20
        string output = Run.Game(Run.Play + "; down D; wait 11.2; up D; wait 340" + string.Concat(Enumerable.Repeat("; wait 0.5; dump GameRoot/AudioManager", 40)));
        // Traced: 8.88 × 2 = 17.76, and 17.76 / 20 = 0.888, so 1 − 0.888 = 0.112, which the dump
        // shows beginning 0.11. Forty dumps half a second apart cover the moment the alarm starts.
        Assert.Contains("playing=UI_Alarm@Sound:0.11", output);
    }
}
