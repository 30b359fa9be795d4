/*
 * Form with one labelled text box per property of backupJson, filled with the current values only
 * in edit mode. OK writes the entered values as a flat JSON object: to _filePath when editing,
 * otherwise to a device path from UIGenerate. GetUpdatedJson writes nothing and returns the
 * workflow file's text with UserData replaced.
 */
using Core.JsonInteract;
using Core.Models;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.Views
{
	public partial class InputValue : Window
	{
		private readonly string _filePath;
		private readonly Device _device;
		private readonly bool _isEdit;
		/// <summary>
		/// Keyed by property name, so each name has exactly one box.
		/// </summary>
		private readonly Dictionary<string, TextBox> _fields = new Dictionary<string, TextBox>();

		public InputValue(string filePath, Device device, JObject backupJson, bool isEdit)
		{
			InitializeComponent();
			_filePath = filePath;
			_device = device;
			_isEdit = isEdit;
			Title = "User data: " + device.DeviceName;

			foreach (var property in backupJson.Properties())
			{
				var textBox = new TextBox { Text = isEdit ? property.Value.ToString() : "", Margin = new Thickness(0, 2, 0, 5) };
				FieldsPanel.Children.Add(new TextBlock { Text = property.Name });
				FieldsPanel.Children.Add(textBox);
				_fields[property.Name] = textBox;
			}
		}

		private JObject EnteredValues()
		{
			// Each value is stored as a string, so 5 entered or loaded becomes "5".
			return new JObject(_fields.Select(f => new JProperty(f.Key, f.Value.Text)));
		}

		public string GetUpdatedJson()
		{
			// The workflow file is read again on each call, so the result reflects the file as it
			// is then.
			var workflow = JObject.Parse(File.ReadAllText(_filePath));
			workflow["UserData"] = EnteredValues();
			return workflow.ToString();
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			string path = _isEdit ? _filePath : new UIGenerate().GetUserDataFilePath(_device.DeviceName, File.ReadAllText(_filePath));
			// The parent directory is created if needed, then any existing file is overwritten.
			Directory.CreateDirectory(Path.GetDirectoryName(path)!);
			File.WriteAllText(path, EnteredValues().ToString());
			DialogResult = true;
		}
	}
}
