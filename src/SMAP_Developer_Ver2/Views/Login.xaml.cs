/*
 * A PasswordBox password can't be data-bound, so each change copies SecurePassword into the view
 * model.
 */
using SMAP_Developer_Ver2.ViewModels;
using System.Windows;

namespace SMAP_Developer_Ver2.Views
{
	public partial class Login : Window
	{
		private readonly LoginViewModel _viewModel = new LoginViewModel();

		public Login()
		{
			InitializeComponent();
			DataContext = _viewModel;
		}

		private void PasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
		{
			_viewModel.Password = PasswordInput.SecurePassword;
		}
	}
}
