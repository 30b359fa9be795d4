/*
 * Converts workflow JSON to and from objects. Parsing builds each action from its ActionType
 * through CreateAction. A workflow nested in an action receives its parent's actual
 * GlobalVariables and UserData collections, so a nested action that changes a variable changes the
 * top-level one. ToJObject asks every action to refresh its payload, then writes the name,
 * variables and actions; nested workflows write empty variable objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.Workflow.JsonDefinition;
using Core.Workflow.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core.Workflow
{
    // A workflow as a .smap file holds it: Name, GlobalVariables, UserData and the actions in WorkFlow.
    public class WorkflowModel
    {
        // The workflow whose variables a nested workflow shares; null for a top-level one.
        private WorkflowModel _parent;

        public string Name { get; set; }
        public ObservableCollection<GlobalVariables> GlobalVariables { get; set; } = new ObservableCollection<GlobalVariables>();
        public ObservableCollection<UserData> UserData { get; set; } = new ObservableCollection<UserData>();
        public ObservableCollection<BaseAction> WorkFlow { get; set; } = new ObservableCollection<BaseAction>();

        public void ParseWorkflow(string json)
        {
            ParseWorkflow(json, false, null);
        }

        public void ParseWorkflow(string json, bool isNested, WorkflowModel parent)
        {
            var root = JObject.Parse(json);
            // isNested with a null parent parses as top-level, with its own variables.
            _parent = isNested ? parent : null;
            Name = (string)root["Name"];
            // Variables are set before actions are built, because nested workflows inside those
            // actions take this workflow's collections at that moment.
            if (_parent != null)
            {
                GlobalVariables = _parent.GlobalVariables;
                UserData = _parent.UserData;
            }
            else
            {
                GlobalVariables = new ObservableCollection<GlobalVariables>(
                    Pairs(root["GlobalVariables"]).Select(p => new GlobalVariables(p.Key, p.Value)));
                UserData = new ObservableCollection<UserData>(
                    Pairs(root["UserData"]).Select(p => new UserData(p.Key, p.Value)));
            }

            WorkFlow = new ObservableCollection<BaseAction>();
            // Entries that are not JSON objects are skipped; a missing or unreadable Id gets a new
            // Guid.
            foreach (var action in (root["WorkFlow"] as JArray ?? new JArray()).OfType<JObject>())
            {
                AddAction(CreateAction(
                    Guid.TryParse((string)action["Id"], out var id) ? id : Guid.NewGuid(),
                    (string)action["ActionName"],
                    (string)action["ActionType"],
                    action["Payload"] as JObject,
                    this));
            }
        }

        public string ToJson()
        {
            return ToJObject().ToString(Formatting.Indented);
        }

        internal JObject ToJObject()
        {
            // A nested workflow's variables are its parent's, saved there.
            var nested = _parent != null;
            var globals = new JObject();
            var userData = new JObject();
            foreach (var variable in nested ? [] : GlobalVariables)
            {
                globals[variable.Key] = variable.Value;
            }
            foreach (var data in nested ? [] : UserData)
            {
                userData[data.Key] = data.Value;
            }

            var actions = new JArray();
            foreach (var action in WorkFlow)
            {
                // Without this, changes made to conditions, cases or nested workflows since
                // loading would not reach the saved payload.
                action.UpdatePayload();
                actions.Add(new JObject
                {
                    ["Id"] = action.Id.ToString(),
                    ["ActionName"] = action.ActionName,
                    ["ActionType"] = action.ActionType,
                    ["Payload"] = action.Payload
                });
            }

            return new JObject
            {
                ["Name"] = Name,
                ["GlobalVariables"] = globals,
                ["UserData"] = userData,
                ["WorkFlow"] = actions
            };
        }

        public void AddAction(BaseAction action)
        {
            // Ties the action to this workflow even when it was created for another.
            action.WorkflowModel = this;
            WorkFlow.Add(action);
        }

        // Builds the action class that actionType names, tied to workflow, its missing payload fields at their defaults.
        public static BaseAction CreateAction(Guid id, string name, string actionType, JObject payload, WorkflowModel workflow)
        {
            // Matching is by exact class name in BaseAction's assembly; an unknown or abstract
            // type throws ArgumentException.
            var type = typeof(BaseAction).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == actionType && t.IsSubclassOf(typeof(BaseAction)) && !t.IsAbstract)
                ?? throw new ArgumentException($"Unknown action type '{actionType}'.");

            var action = (BaseAction)Activator.CreateInstance(type);
            action.Id = id;
            action.ActionName = name;
            // Set from the found type, so it always equals the class name.
            action.ActionType = type.Name;
            action.WorkflowModel = workflow;
            action.Payload = payload ?? new JObject();
            foreach (var field in action.DefaultPayload().Properties())
            {
                // Only absent fields are filled: a Delay payload of {} gains Milliseconds 1000,
                // while {"Milliseconds": 50} keeps 50.
                action.Payload[field.Name] ??= field.Value;
            }
            // Runs last, so conditions, cases and nested workflows read the completed payload,
            // with WorkflowModel already set as their parent.
            action.LoadFromPayload();
            return action;
        }

        private static IEnumerable<KeyValuePair<string, string>> Pairs(JToken json)
        {
            // Values become text: a string gives its contents, the number 5 gives "5", and an
            // object gives its JSON.
            return (json as JObject ?? new JObject()).Properties()
                .Select(p => new KeyValuePair<string, string>(p.Name, p.Value.ToString()));
        }
    }
}
