using Core.Workflow;
using Core.Workflow.JsonDefinition;
using Core.Workflow.JsonDefinition.BasicActions;
using Core.Workflow.JsonDefinition.SubActions;
using Core.Workflow.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Core.Tests;

public class WorkflowModelTests
{
    private static readonly string[] Plain =
    {
        "ClickOnPosition", "CloseApp", "Delay", "FindAndClick", "ImageToText", "IsExistImage",
        "OpenApp", "SendKey", "SendText", "SetVar", "Swipe"
    };

    private static BaseAction Add(WorkflowModel workflow, string type, JObject payload = null)
    {
        var action = WorkflowModel.CreateAction(Guid.NewGuid(), type + "1", type, payload, workflow);
        workflow.AddAction(action);
        return action;
    }

    [Fact]
    public void WorkflowWithEveryActionIsSavedAndReadBackWhole()
    {
        var workflow = new WorkflowModel { Name = "Sign in" };
        workflow.GlobalVariables.Add(new GlobalVariables("found", "false"));
        workflow.UserData.Add(new UserData("Email", "Text"));
        foreach (var type in Plain)
        {
            Add(workflow, type);
        }
        workflow.WorkFlow[0].Payload["X"] = "12";

        var ifAction = (If)Add(workflow, "If");
        ifAction.AddCondition("$found", "Equal", "true", "AND");
        ifAction.AddCondition("$found", "Equal", "x", "OR");
        ifAction.RemoveCondition(ifAction.Conditions[1]);
        ifAction.Conditions[0].Value = "yes";
        Add(ifAction.Cases["True"], "SendText", new JObject { ["Text"] = "hi" });

        var loop = (Loop)Add(workflow, "Loop", new JObject());
        loop.AddCondition("$found", "NotEqual", "true", "AND");
        Add(loop.NestedWorkflow, "SetVar", new JObject { ["Variable"] = "found", ["Value"] = "true" });

        var switchAction = (Switch)Add(workflow, "Switch");
        var caseA = new WorkflowModel();
        Add(caseA, "OpenApp", new JObject { ["PackageName"] = "com.example.app" });
        switchAction.AddCase("a", caseA);
        switchAction.Case = "$found";
        switchAction.UpdateConditionInPayload();

        var json = workflow.ToJson();
        var read = new WorkflowModel();
        read.ParseWorkflow(json);

        Assert.Equal(json, read.ToJson());
        Assert.Equal("Sign in", read.Name);
        Assert.Equal(Plain.Concat(new[] { "If", "Loop", "Switch" }), read.WorkFlow.Select(a => a.ActionType));
        Assert.Equal(workflow.WorkFlow.Select(a => a.Id), read.WorkFlow.Select(a => a.Id));
        Assert.Equal("12", (string)read.WorkFlow[0].Payload["X"]);
        Assert.Equal(300, (int)read.WorkFlow.OfType<Swipe>().Single().Payload["Duration"]);

        var readIf = read.WorkFlow.OfType<If>().Single();
        var condition = Assert.Single(readIf.Conditions);
        Assert.Equal(("$found", "Equal", "yes", "AND"), (condition.Property, condition.Operator, condition.Value, condition.LogicalOperator));
        Assert.Equal(new[] { "True", "Default" }, readIf.Cases.Keys);
        Assert.Equal("hi", (string)readIf.Cases["True"].WorkFlow.Single().Payload["Text"]);
        Assert.Same(read.GlobalVariables, readIf.Cases["True"].GlobalVariables);

        var readLoop = read.WorkFlow.OfType<Loop>().Single();
        Assert.Equal("NotEqual", readLoop.Conditions.Single().Operator);
        Assert.Equal("found", (string)readLoop.NestedWorkflow.WorkFlow.Single().Payload["Variable"]);

        var readSwitch = read.WorkFlow.OfType<Switch>().Single();
        Assert.Equal("$found", readSwitch.Case);
        Assert.Equal("com.example.app", (string)readSwitch.Cases["a"].WorkFlow.Single().Payload["PackageName"]);

        var saved = JObject.Parse(json);
        Assert.Equal("false", (string)saved["GlobalVariables"]["found"]);
        Assert.Equal("Text", (string)saved["UserData"]["Email"]);
        Assert.Empty((JObject)saved["WorkFlow"][11]["Payload"]["Cases"]["True"]["GlobalVariables"]);
    }

    [Fact]
    public void MalformedJsonIsRefused()
    {
        Assert.ThrowsAny<JsonException>(() => new WorkflowModel().ParseWorkflow("{ \"Name\": "));
    }

    [Fact]
    public void UnknownActionTypeIsRefused()
    {
        Assert.Throws<ArgumentException>(() => new WorkflowModel().ParseWorkflow(
            """{ "WorkFlow": [ { "ActionName": "x", "ActionType": "Teleport" } ] }"""));
    }
}
