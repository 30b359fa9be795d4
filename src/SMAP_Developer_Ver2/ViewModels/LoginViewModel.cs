/*
 * Drives the login screen. The password box feeds Password, and the login command is enabled only
 * while that password is non-empty. Running the command sends the password's plain text to a
 * licence check. One of two result codes saves an encrypted copy under the "license" local-storage
 * key, sets the static login flag, opens the Workspace window and closes the window bound to this
 * view model. Any other outcome maps the code to a message shown in a dialog.
 */
using Core.APIInteract;
using SMAP_Developer_Ver2.Helpers;
using SMAP_Developer_Ver2.Views;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SMAP_Developer_Ver2.ViewModels
{
	public class LoginViewModel : ViewModelBase
	{
		public event PropertyChangedEventHandler? PropertyChanged;

		public SecureString? _password;

		// Static properties for login state
		public static bool IsUserLoggedIn { get; private set; } = false;
		public static string LoggedInUser { get; private set; }
		// Commands

		public ICommand ClearPasswordCommand { get; }

		public ICommand LoginCommand { get; }

		public SecureString? Password
		{
			get => _password;
			set
			{
				_password = value;
				OnPropertyChanged(nameof(Password));
			}
		}

		// Constructor
		public LoginViewModel()
		{
			// CanExecuteLogin is handed to the command as its enable check, so login cannot start
			// while Password is null or has no characters.
			LoginCommand = new SMAP_Developer_Ver2.Helpers.RelayLoginCommand(ExecuteLogin, CanExecuteLogin);
		}

		// Implement CanExecuteLogin
		private bool CanExecuteLogin(object? parameter)
		{
			return Password != null && Password.Length > 0;
		}


		private async Task ExecuteLogin(object? parameter)
		{
			LoginWithAPI licenseValidator = new LoginWithAPI();
			// The plain-text password is cached application-wide under "CachedPassword", and that
			// cached value is what CheckLicence receives.
			Application.Current.Properties["CachedPassword"] = licenseValidator.getSecureString(Password);
			var (isSuccess, errorMessage, expirationDate, serverVersion) =
	  await licenseValidator.CheckLicence(Application.Current.Properties["CachedPassword"].ToString(), "runtime");

			// isSuccess alone is not enough: the returned code must also be one of these two
			// values, or the else branch reports an error even though the call succeeded.
			if (isSuccess && (errorMessage.Equals("SMAPLV01_VR") || errorMessage.Equals("SMAPLV01_VD")))
			{
				string scrambledSecureString = Core.Utils.EncryptionHelper.EncryptString(licenseValidator.getSecureString(Password));
				Core.Utils.LocalStorage.SetItem("license", scrambledSecureString);
				IsUserLoggedIn = true;
				Workspace homeWindow = new Workspace();
				homeWindow.Show();

				// Close the current window
				Window? currentWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == this);
				// Close the current window if found
				currentWindow?.Close();
			}
			else
			{
				string errorMes = "";
				switch (errorMessage)
				{
					case "SMAPLV02_VR":
					case "SMAPLV02_VD":
					case "SMAPLV02_N":
						errorMes = "This license is already in use on another machine.";
						break;
					case "SMAPLV03_VR":
					case "SMAPLV03_VD":
					case "SMAPLV03_N":
						errorMes = "Your license is expired.";
						break;
					case "SMAPLV04_N":
					case "No data returned from the API":
						errorMes = "Your license is invalid.";
						break;
					// Unrecognised codes are shown as they come after a prefix, e.g. code "X"
					// gives "Login failed: X".
					default:
						errorMes = "Login failed: " + errorMessage;
						break;
				}
				Dialog dialog = new Dialog(errorMes);
				dialog.ShowDialog();
			}
		}




		protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
