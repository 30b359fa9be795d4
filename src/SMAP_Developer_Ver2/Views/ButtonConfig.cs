using System;

namespace SMAP_Developer_Ver2.Views
{
	/// <summary>
	/// Describes one dialog button: its caption, and a function that turns Parameter into the
	/// dialog result.
	/// </summary>
	public class ButtonConfig
	{
		public ButtonConfig(string text, Func<object?, bool> result, object? parameter = null)
		{
			Text = text;
			Result = result;
			Parameter = parameter;
		}

		public string Text { get; }
		public Func<object?, bool> Result { get; }
		public object? Parameter { get; }
	}
}
