/*
 * An ICommand that runs an asynchronous delegate, with CanExecute handed to a second delegate.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SMAP_Developer_Ver2.Helpers
{
	public class RelayLoginCommand : ICommand
	{
		private readonly Func<object?, Task> _execute;
		private readonly Func<object?, bool> _canExecute;

		public RelayLoginCommand(Func<object?, Task> execute, Func<object?, bool> canExecute)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public event EventHandler? CanExecuteChanged
		{
			// WPF's CommandManager raises RequerySuggested on its own triggers, so CanExecute is
			// re-checked without manual notification.
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		public bool CanExecute(object? parameter) => _canExecute(parameter);

		/// <summary>
		/// Being async void, Execute returns at the first await.
		/// </summary>
		public async void Execute(object? parameter) => await _execute(parameter);
	}
}
