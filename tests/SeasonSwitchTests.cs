/*
 * End-to-end tests for a season-switching console program: each test builds a throwaway game
 * folder, runs the built program there through the dotnet host with given arguments, then checks
 * the printed text and which files ended up where. Game, Run and Read are always used in that
 * order, and the folder is the only state a test and the program share. The cases cover switching
 * each way, toggling with no argument, the state file taking precedence over the files on disk,
 * failures that must leave no state file, and refusal while a game process is running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

// One class, so the tests run one after another: a running game stand-in would stop the others.
public class SeasonSwitchTests
{
    // Lays out a temporary game folder holding the given files and the built program.
    static string Game(params (string path, string text)[] files)
    {
        // A fresh GUID-named folder keeps runs from seeing each other's files; the folder is not
        // deleted afterwards.
        string dir = Path.Combine(Path.GetTempPath(), "season-" + Guid.NewGuid().ToString("N"));
        // The models subfolder is created first because File.WriteAllText does not create missing
        // directories for paths like models/gta3.img.
        Directory.CreateDirectory(Path.Combine(dir, "models"));
        foreach ((string path, string text) in files)
        {
            File.WriteAllText(Path.Combine(dir, path), text);
        }
        File.Copy(Path.Combine(AppContext.BaseDirectory, "SeasonSwitch.dll"), Path.Combine(dir, "SeasonSwitch.dll"));
        // The runtimeconfig file is copied beside the dll because the dotnet host needs it to
        // launch a framework-dependent dll from that folder.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "SeasonSwitch.runtimeconfig.json"), Path.Combine(dir, "SeasonSwitch.runtimeconfig.json"));
        return dir;
    }

    // Runs the program in the folder with standard input redirected and returns what it printed.
    static string Run(string dir, params string[] args)
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        info.ArgumentList.Add(Path.Combine(dir, "SeasonSwitch.dll"));
        foreach (string arg in args) info.ArgumentList.Add(arg);
        using Process process = Process.Start(info);
        // Closing standard input means any prompt that waits for a key press gets end of input at
        // once instead of hanging the test.
        process.StandardInput.Close();
        // Output is read to the end before WaitForExit, so a full output pipe cannot block the
        // child while the test waits for it.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    // The file's text, or null when it is absent.
    static string Read(string dir, string path)
    {
        string full = Path.Combine(dir, path);
        // Returning null rather than an empty string lets tests tell a missing file apart from an
        // empty one.
        return File.Exists(full) ? File.ReadAllText(full) : null;
    }

    [Fact]
    public void SummerParksWinterArchivesAndWintercheck()
    {
        string dir = Game(("models/gta3.img", "gta3 winter"), ("models/gta3.img.summer", "gta3 summer"),
            ("models/gamemod.img", "mod winter"), ("models/gamemod.img.summer", "mod summer"), ("wintercheck", "check"));

        // Switching to summer parks each installed archive under a .winter suffix, moves the
        // .summer copy into place, renames wintercheck the same way and writes SUMMER.
        string output = Run(dir, "summer");

        Assert.Contains("[ ЗИМА ]", output);
        Assert.Equal("gta3 summer", Read(dir, "models/gta3.img"));
        Assert.Equal("gta3 winter", Read(dir, "models/gta3.img.winter"));
        Assert.Equal("mod summer", Read(dir, "models/gamemod.img"));
        Assert.Equal("mod winter", Read(dir, "models/gamemod.img.winter"));
        Assert.Null(Read(dir, "wintercheck"));
        Assert.Equal("check", Read(dir, "wintercheck.winter"));
        Assert.Equal("SUMMER", Read(dir, "_season_state.txt"));
    }

    [Fact]
    public void WinterRestoresWinterArchivesAndWintercheck()
    {
        string dir = Game(("models/gta3.img", "gta3 summer"), ("models/gta3.img.winter", "gta3 winter"),
            ("models/gamemod.img", "mod summer"), ("models/gamemod.img.winter", "mod winter"), ("wintercheck.winter", "check"));

        // The Cyrillic argument must select winter just as the English word does, reversing every
        // rename of the summer case.
        string output = Run(dir, "зима");

        Assert.Contains("[ ЛЕТО / ВЕСНА ]", output);
        Assert.Equal("gta3 winter", Read(dir, "models/gta3.img"));
        Assert.Equal("gta3 summer", Read(dir, "models/gta3.img.summer"));
        Assert.Equal("mod winter", Read(dir, "models/gamemod.img"));
        Assert.Equal("mod summer", Read(dir, "models/gamemod.img.summer"));
        Assert.Equal("check", Read(dir, "wintercheck"));
        Assert.Null(Read(dir, "wintercheck.winter"));
        Assert.Equal("WINTER", Read(dir, "_season_state.txt"));
    }

    [Fact]
    public void NoArgumentTogglesToTheOtherSeason()
    {
        string dir = Game(("models/gta3.img", "gta3 summer"), ("models/gta3.img.winter", "gta3 winter"));

        // With no argument the program picks the opposite of the current season: the summer
        // archive is installed here, so it switches to winter.
        Run(dir);

        Assert.Equal("gta3 winter", Read(dir, "models/gta3.img"));
        Assert.Equal("WINTER", Read(dir, "_season_state.txt"));
    }

    [Fact]
    public void StateFileWinsOverTheDisk()
    {
        // The state file says WINTER while the disk holds the summer archive, so the program must
        // trust the file and report the season as already active.
        string dir = Game(("models/gta3.img", "gta3 summer"), ("models/gta3.img.winter", "gta3 winter"), ("_season_state.txt", "WINTER"));

        string output = Run(dir, "winter");

        Assert.Contains("уже активен", output);
        Assert.Equal("gta3 summer", Read(dir, "models/gta3.img"));
        Assert.Equal("gta3 winter", Read(dir, "models/gta3.img.winter"));
    }

    [Fact]
    public void FailuresWriteNoState()
    {
        string noSpare = Game(("models/gta3.img", "gta3 winter"));
        // A missing spare copy must be reported by name and leave the installed archive and the
        // state file untouched.
        Assert.Contains("gta3.img.summer не найден", Run(noSpare, "summer"));
        Assert.Equal("gta3 winter", Read(noSpare, "models/gta3.img"));
        Assert.Null(Read(noSpare, "_season_state.txt"));

        string noInstalled = Game(("models/gta3.img.summer", "gta3 summer"));
        Assert.Contains("[ОШИБКА ПРИ СМЕНЕ]", Run(noInstalled, "summer"));
        Assert.Null(Read(noInstalled, "_season_state.txt"));
    }

    [Fact]
    public void RefusesWhileTheGameRuns()
    {
        string dir = Game(("models/gta3.img", "gta3 winter"), ("models/gta3.img.summer", "gta3 summer"));
        // The stub path climbs four folders up from the test output folder to reach the stubs
        // directory.
        string stub = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/gta_sa"));
        using Process game = Process.Start(new ProcessStartInfo(stub));
        try
        {
            Assert.Contains("закройте игру", Run(dir, "summer"));
            Assert.Equal("gta3 winter", Read(dir, "models/gta3.img"));
            Assert.Equal("gta3 summer", Read(dir, "models/gta3.img.summer"));
        }
        finally
        {
            // Killing the whole process tree in finally stops the stub even when an assertion
            // fails; otherwise later tests would also be refused.
            game.Kill(true);
            game.WaitForExit();
        }
    }
}
