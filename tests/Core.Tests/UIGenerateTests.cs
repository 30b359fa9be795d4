using System.Collections.ObjectModel;
using Core.JsonInteract;
using Core.Models;
using Newtonsoft.Json.Linq;
using SMAP_Developer_Ver2.Controller;
using Xunit;

namespace Core.Tests;

public class UIGenerateTests
{
    private readonly UIGenerate _ui = new UIGenerate();

    private static string WorkflowFile(string json)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("smap-ui-").FullName, "w.smap");
        File.WriteAllText(path, json);
        return path;
    }

    [Fact]
    public void SavedUserDataReachesTheRun()
    {
        var (device, dir) = RunTests.NewDevice();
        var file = WorkflowFile("""
            { "Name": "ui-saved-run", "UserData": { "Email": "Text" },
              "WorkFlow": [{ "ActionType": "SendText", "Payload": { "Text": "$Email" } }] }
            """);

        var (_, userDataNode, workingJson, jsonString) = _ui.LoadAndParseJson(file);
        var savedPath = _ui.GetUserDataFilePath(device.DeviceName, jsonString);
        Directory.CreateDirectory(Path.GetDirectoryName(savedPath));
        File.WriteAllText(savedPath, """{ "Email": "bob" }""");
        var saved = _ui.LoadUserDataFromFile(savedPath);
        Assert.True(_ui.AreJObjectsEqual((JObject)userDataNode["UserData"], saved).equal);

        var imported = new ObservableCollection<FileItem>();
        var done = new SemaphoreSlim(0);
        _ui.LoadAndResumeWithSavedUserData(device, saved, userDataNode, workingJson, imported,
            d => () => { new AutoController(d, imported).Run().Wait(); done.Release(); });
        Assert.True(done.Wait(5000));
        Assert.Equal(["input text bob"], File.ReadAllLines(Path.Combine(dir, "log")));
    }

    [Fact]
    public void ChangedKeysAreNotEqual()
    {
        var (equal, differences) = _ui.AreJObjectsEqual(
            JObject.Parse("""{ "Email": "Text", "Pass": "Text" }"""), JObject.Parse("""{ "Email": "bob", "Phone": "1" }"""));
        Assert.False(equal);
        Assert.Equal(["Pass", "Phone"], differences);
    }

    [Fact]
    public void MalformedWorkflowGivesNoUserDataNode()
    {
        Assert.Null(_ui.LoadAndParseJson(WorkflowFile("{ \"Name\": ")).userDataNode);
    }
}
