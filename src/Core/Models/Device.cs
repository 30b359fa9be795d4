/*
 * Drives an Android device through adb while a workflow runs. StartAuto cancels any earlier run,
 * makes a new cancellation source and starts the caller's action on a background thread.
 * ExecuteWorkflow reads the current token and walks the actions, waiting on _running before each
 * action and each loop pass. PauseAuto holds the thread at that wait; StopAuto cancels and
 * releases it, so the wait throws and the run ends quietly. Values written "$name" resolve against
 * the top-level workflow, which SetVar and the image and text actions also write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Core.Utils;
using Core.Workflow;
using Core.Workflow.JsonDefinition;
using Core.Workflow.JsonDefinition.BasicActions;
using Core.Workflow.JsonDefinition.SubActions;
using Core.Workflow.Models;

namespace Core.Models
{
    // An Android device reached over adb by its serial, running one workflow at a time on a background thread.
    public class Device(string deviceName) : INotifyPropertyChanged
    {
        /// <summary>
        /// Maps the editor's key names to the Android KEYCODE_ suffix where the two differ: Back
        /// becomes KEYCODE_DEL.
        /// </summary>
        private static readonly Dictionary<string, string> KeyCodes = new Dictionary<string, string>
        {
            ["Back"] = "DEL", ["Delete"] = "FORWARD_DEL", ["Return"] = "ENTER",
            ["Up"] = "DPAD_UP", ["Down"] = "DPAD_DOWN", ["Left"] = "DPAD_LEFT", ["Right"] = "DPAD_RIGHT",
            ["PageUp"] = "PAGE_UP", ["PageDown"] = "PAGE_DOWN", ["Home"] = "MOVE_HOME", ["End"] = "MOVE_END",
        };

        private bool _isSelected;
        private CancellationTokenSource _stop = new CancellationTokenSource();
        /// <summary>
        /// Set means running; it starts set so that a new device is not paused.
        /// </summary>
        private readonly ManualResetEventSlim _running = new ManualResetEventSlim(true);

        public string DeviceName { get; } = deviceName;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override string ToString() => DeviceName;

        public void StartAuto(Action auto)
        {
            // Cancelling first lets a run still in progress stop at its next wait, though that run
            // is not joined before the new thread starts.
            _stop.Cancel();
            _stop = new CancellationTokenSource();
            _running.Set();
            new Thread(() => auto()) { IsBackground = true }.Start();
        }

        public void PauseAuto() => _running.Reset();

        public void ResumeAuto() => _running.Set();

        public void StopAuto()
        {
            _stop.Cancel();
            _running.Set();
        }

        public void ExecuteWorkflow(WorkflowModel workflow)
        {
            // Taken once, so this run keeps the token it started with, and a later StartAuto's
            // cancel still reaches it.
            var token = _stop.Token;
            try
            {
                // Only cancellation is swallowed; a missing image, a bad number or an unknown
                // action escapes to the caller.
                Execute(workflow, workflow, token);
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
            }
        }

        // Runs the actions of workflow with the variables of vars, the top-level workflow.
        private void Execute(WorkflowModel workflow, WorkflowModel vars, CancellationToken token)
        {
            foreach (var action in workflow.WorkFlow)
            {
                // Blocks while paused; once the token is cancelled, the wait throws at once.
                _running.Wait(token);
                // A missing payload field gives null, which int.Parse rejects. "$name" becomes
                // that variable's value, or stays as written when no such variable exists.
                string Field(string name) => Resolve((string)action.Payload[name], vars);
                switch (action)
                {
                    case ClickOnPosition:
                        Shell("input", "tap", Field("X"), Field("Y"));
                        break;
                    case Swipe:
                        Shell("input", "swipe", Field("X1"), Field("Y1"), Field("X2"), Field("Y2"), Field("Duration"));
                        break;
                    case SendKey:
                        Shell("input", "keyevent", KeyCode(Field("Key")));
                        break;
                    case SendText:
                        // The input text command takes %s for a space.
                        Shell("input", "text", Field("Text").Replace(" ", "%s"));
                        break;
                    case OpenApp:
                        Shell("monkey", "-p", Field("PackageName"), "-c", "android.intent.category.LAUNCHER", "1");
                        break;
                    case CloseApp:
                        Shell("am", "force-stop", Field("PackageName"));
                        break;
                    case Delay:
                        // Returns early when the token is cancelled; pausing does not cut a delay
                        // short.
                        token.WaitHandle.WaitOne(int.Parse(Field("Milliseconds")));
                        token.ThrowIfCancellationRequested();
                        break;
                    case SetVar:
                        SetVariable(vars, Field("Variable"), Field("Value"));
                        break;
                    case FindAndClick:
                        var found = FindImage(Field("ImageName"))
                            ?? throw new InvalidOperationException($"Image {Field("ImageName")} not found on {DeviceName}.");
                        Shell("input", "tap", found.X.ToString(), found.Y.ToString());
                        break;
                    case IsExistImage:
                        // Stored as the strings true or false, so Equal conditions can test them.
                        SetVariable(vars, Field("Variable"), FindImage(Field("ImageName")) == null ? "false" : "true");
                        break;
                    case ImageToText:
                        var text = Screen.ReadText(Screen.Capture(DeviceName),
                            int.Parse(Field("X")), int.Parse(Field("Y")), int.Parse(Field("Width")), int.Parse(Field("Height")));
                        SetVariable(vars, Field("Variable"), text);
                        break;
                    case If @if:
                        // The conditions pick the True case, otherwise Default; a missing key runs
                        // nothing.
                        if (@if.Cases.TryGetValue(Holds(@if.Conditions, vars) ? "True" : "Default", out var branch))
                            Execute(branch, vars, token);
                        break;
                    case Loop loop:
                        // Conditions are rechecked before every pass; with none, Holds gives true
                        // and the loop runs until stopped.
                        while (Holds(loop.Conditions, vars))
                        {
                            _running.Wait(token);
                            Execute(loop.NestedWorkflow, vars, token);
                        }
                        break;
                    case Switch @switch:
                        // An unresolved "$name" stays literal and is looked up as a case key.
                        if (@switch.Cases.TryGetValue(Resolve(@switch.Case, vars), out var chosen))
                            Execute(chosen, vars, token);
                        break;
                    default:
                        throw new NotSupportedException($"Action type {action.ActionType} cannot run.");
                }
            }
        }

        // adb joins the words into one line for the device's sh, so each is quoted to reach the command whole.
        private void Shell(params string[] command) =>
            Adb.Run(DeviceName, ["shell", .. command.Select(word => "'" + word.Replace("'", @"'\''") + "'")]);

        /// <summary>
        /// Takes a new screenshot on each call; the image is read from ImageCaptured under the
        /// working directory.
        /// </summary>
        private (int X, int Y)? FindImage(string imageName) =>
            Screen.Find(Screen.Capture(DeviceName), Screen.Load(Path.Combine(Directory.GetCurrentDirectory(), "ImageCaptured", imageName)));

        private static string KeyCode(string key)
        {
            if (KeyCodes.TryGetValue(key, out var code)) return "KEYCODE_" + code;
            // D5 gives KEYCODE_5; other names are upper-cased, so A gives KEYCODE_A.
            if (key.Length == 2 && key[0] == 'D' && char.IsDigit(key[1])) return "KEYCODE_" + key[1];
            return "KEYCODE_" + key.ToUpperInvariant();
        }

        private static string Resolve(string value, WorkflowModel vars)
        {
            if (value == null || !value.StartsWith("$")) return value;
            var name = value.Substring(1);
            // Globals win over user data with the same key.
            return vars.GlobalVariables.FirstOrDefault(v => v.Key == name)?.Value
                   ?? vars.UserData.FirstOrDefault(d => d.Key == name)?.Value
                   ?? value;
        }

        private static void SetVariable(WorkflowModel vars, string name, string value)
        {
            var variable = vars.GlobalVariables.FirstOrDefault(v => v.Key == name);
            // Only globals are written; a user data entry of the same name stays, and Resolve now
            // returns the global.
            if (variable == null) vars.GlobalVariables.Add(new GlobalVariables(name, value));
            else variable.Value = value;
        }

        private static bool Holds(IEnumerable<ConditionItem> conditions, WorkflowModel vars)
        {
            bool? result = null;
            foreach (var condition in conditions)
            {
                var left = Resolve(condition.Property, vars) ?? "";
                var right = Resolve(condition.Value, vars) ?? "";
                var holds = condition.Operator switch
                {
                    "Equal" => left == right,
                    "NotEqual" => left != right,
                    "Contains" => left.Contains(right),
                    "GreaterThan" => Number(left) > Number(right),
                    "LessThan" => Number(left) < Number(right),
                    _ => throw new NotSupportedException($"Operator {condition.Operator} is not known.")
                };
                // Folded left to right with no precedence: A AND B OR C means (A AND B) OR C. The
                // first condition's LogicalOperator is unused, any value but OR means AND, and
                // every condition is evaluated.
                result = result == null ? holds
                    : condition.LogicalOperator == "OR" ? result.Value || holds : result.Value && holds;
            }
            // An empty list holds.
            return result ?? true;
        }

        /// <summary>
        /// Invariant culture, so 1.5 parses the same on any machine; non-numbers throw.
        /// </summary>
        private static double Number(string value) => double.Parse(value, CultureInfo.InvariantCulture);
    }
}
