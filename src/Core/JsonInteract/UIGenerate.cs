/*
 * Loads a workflow file and the user data saved for it per device, and restarts a device with that
 * data. Saved data lives at Bundles/UserDatas/<workflow Name>/<device>.json, relative to the
 * working directory. LoadAndResumeWithSavedUserData puts that data into the working copy's
 * UserData, republishes the whole JSON as the single imported item, and hands the device a runner
 * that the caller builds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Core.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core.JsonInteract
{
    public class UIGenerate
    {
        public JObject _backupJson;

        public (JObject backupJson, JObject userDataNode, JObject workingJson, string jsonString) LoadAndParseJson(string filePath)
        {
            string jsonString = File.ReadAllText(filePath);
            JObject root;
            try
            {
                root = JObject.Parse(jsonString);
            }
            catch (JsonReaderException)
            {
                // Only a parse error gives this result; a file that cannot be read throws.
                return (null, null, null, jsonString);
            }
            // By position: the root's UserData object (null when it is absent or not an object),
            // the root itself, a deep copy to edit without touching the root, and the raw text.
            return (root["UserData"] as JObject, root, (JObject)root.DeepClone(), jsonString);
        }

        public string GetUserDataFilePath(string deviceName, string jsonString)
        {
            string workflowName = (string)JObject.Parse(jsonString)["Name"];
            return Path.Combine("Bundles", "UserDatas", workflowName, $"{deviceName}.json");
        }

        public JObject LoadUserDataFromFile(string filePath)
        {
            try
            {
                return JObject.Parse(File.ReadAllText(filePath));
            }
            catch (Exception ex)
            {
                // Any failure, including a missing file, is logged and reported as null.
                Console.WriteLine($"Error loading user data: {ex.Message}");
                return null;
            }
        }

        public string CheckUserDatasFiles(Device device, string workflowFilePath)
        {
            string path = GetUserDataFilePath(device.DeviceName, File.ReadAllText(workflowFilePath));
            return File.Exists(path) ? path : null;
        }

        public (bool equal, List<string> differences) AreJObjectsEqual(JObject a, JObject b)
        {
            var keysA = a.Properties().Select(p => p.Name);
            var keysB = b.Properties().Select(p => p.Name);
            // Only top-level names are compared, never values: {a:1,b:2} and {b:9,c:3} give the
            // differences [a, c].
            var differences = keysA.Except(keysB).Concat(keysB.Except(keysA)).ToList();
            return (differences.Count == 0, differences);
        }

        public void InitializeImportedObjects(ObservableCollection<FileItem> importedObjects, string json)
        {
            importedObjects.Clear();
            importedObjects.Add(new FileItem { Content = json });
        }

        public void LoadAndResumeWithSavedUserData(Device device, JObject savedUserData, JObject userDataNode, JObject workingJson,
            ObservableCollection<FileItem> importedObjects, Func<Device, Action> buildAutoThread)
        {
            workingJson["UserData"] = savedUserData;
            InitializeImportedObjects(importedObjects, workingJson.ToString());
            device.StartAuto(buildAutoThread(device));
        }
    }
}
