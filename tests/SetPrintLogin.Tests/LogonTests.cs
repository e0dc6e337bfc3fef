/*
 * Runs SetPrintLogin.exe under mono as a child process and checks what it leaves on disk. Each
 * test instance gets a fresh temporary root with home, registry, channel and working folders,
 * which Dispose deletes. HOME, MONO_REGISTRY_PATH and WTS_CHANNELS point the program at these
 * folders. A test first writes channel files and registry values, then calls Logon, then reads the
 * shortcut text files, the CUPS lpoptions file and the user registry key.
 */
using System.Diagnostics;
using System.Xml.Linq;
using Xunit;

namespace SetPrintLogin.Tests;

// Each test is a logon: SetPrintLogin.exe run with mono in its own HOME, registry,
// virtual channel folder and working folder (Mono's SendTo folder is "").
public class LogonTests : IDisposable
{
    /// <summary>
    /// Goes five levels up from the test output folder into the program's bin folder, reusing the
    /// name of the test output folder's parent as the next path segment before net48.
    /// </summary>
    static readonly string ExeFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../src/SetPrintLogin/bin",
        new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name, "net48"));

    readonly string root = Directory.CreateTempSubdirectory("setprintlogin").FullName;
    string Home => Path.Combine(root, "home");
    string Registry => Path.Combine(root, "registry");
    string Channels => Path.Combine(root, "channels");
    string Work => Path.Combine(root, "work");
    string Lpoptions => Path.Combine(Home, ".cups", "lpoptions");
    /// <summary>
    /// With an empty SendTo folder, the program's shortcut path is a backslash plus the name. On
    /// Linux that backslash is an ordinary character, so the file lands in Work under a name that
    /// starts with it.
    /// </summary>
    string Shortcut(string name) => Path.Combine(Work, "\\" + name + ".lnk");

    public LogonTests()
    {
        foreach (var dir in new[] { Home, Registry, Channels, Work })
            Directory.CreateDirectory(dir);
    }

    public void Dispose() => Directory.Delete(root, true);

    void Channel(string name) => File.WriteAllText(Path.Combine(Channels, name), "");

    static void Value(string folder, string name, string value)
    {
        Directory.CreateDirectory(folder);
        // Each call rewrites values.xml with one string value, so a later call for the same key
        // replaces the earlier value.
        File.WriteAllText(Path.Combine(folder, "values.xml"), $"<values><value name=\"{name}\" type=\"string\">{value}</value></values>");
    }

    void FileTransfer(string value) => Value(Path.Combine(Registry, "LocalMachine/software/quarorio/tsprint"), "FileTransfer", value);
    void DefaultPrinter(string value) => Value(UserKey, "defaultprinter", value);
    string UserKey => Path.Combine(Home, ".mono/registry/CurrentUser/software/quarorio");

    void Logon()
    {
        var start = new ProcessStartInfo("mono", Path.Combine(ExeFolder, "SetPrintLogin.exe")) { WorkingDirectory = Work };
        start.Environment["HOME"] = Home;
        start.Environment["MONO_REGISTRY_PATH"] = Registry;
        start.Environment["WTS_CHANNELS"] = Channels;
        using var process = Process.Start(start)!;
        // Fails the test if the program runs longer than 60 seconds or exits with a nonzero code.
        Assert.True(process.WaitForExit(60000));
        Assert.Equal(0, process.ExitCode);
    }

    [Fact]
    public void RdpLogonMakesShortcutsAndSetsTheFirstDefaultPrinter()
    {
        Channel("TSsend");
        FileTransfer("1");
        Logon();
        Assert.Equal(new[] { $"TargetPath={ExeFolder}\\pdfwriter.exe", "Arguments=mail", "Description=TSPrint Mail Recipient",
            $"IconLocation={ExeFolder}\\icons\\mail.ico" }, File.ReadAllLines(Shortcut("TSPrint Mail Recipient")));
        Assert.Equal(new[] { $"TargetPath={ExeFolder}\\pdfwriter.exe", "Arguments=send", "Description=TSPrint Locally",
            $"IconLocation={ExeFolder}\\icons\\TSPrintserver.ico" }, File.ReadAllLines(Shortcut("TSPrint Locally")));
        Assert.Equal("Default TSPrint Default\n", File.ReadAllText(Lpoptions));
        Assert.Equal("TSPrint Default", XDocument.Load(Path.Combine(UserKey, "values.xml")).Root!.Elements("value")
            .Single(v => (string?)v.Attribute("name") == "defaultprinter").Value);
    }

    [Fact]
    public void LogonWithFileTransferOffTakesTheShortcutsAway()
    {
        Channel("TSsend");
        FileTransfer("1");
        Logon();
        // The second logon sees the value changed from "1" to "0" and must remove the shortcuts
        // that the first logon made.
        FileTransfer("0");
        Logon();
        Assert.Empty(Directory.GetFiles(Work));
    }

    [Fact]
    public void CitrixLogonSetsTheUsersDefaultPrinter()
    {
        Channel("TSPrint");
        DefaultPrinter("Office Laser");
        Logon();
        Assert.Equal("Default Office Laser\n", File.ReadAllText(Lpoptions));
    }

    [Fact]
    public void LocalLogonDoesNothing()
    {
        // No channel file is written here, so the logon counts as local.
        FileTransfer("1");
        Logon();
        Assert.Empty(Directory.GetFiles(Work));
        Assert.False(File.Exists(Lpoptions));
    }

    [Fact]
    public void DefaultPrinterNoneLeavesThePrinterAlone()
    {
        Channel("TSsend");
        DefaultPrinter("None");
        Logon();
        Assert.False(File.Exists(Lpoptions));
    }
}
