/*
 * Backs the login page. Setting NomeUtente or Password recomputes IsEnabled, and SubmitCommand
 * observes IsEnabled so it can run only when both fields are non-empty. OnInit skips the form when
 * the application context already returns an authentication, and OnSubmit logs in with the entered
 * credentials. Both navigate to the main tabbed page with an absolute URI, and AttesaLogin marks
 * the wait for the view.
 */
using AppControlloBiglietti.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace AppControlloBiglietti.ViewModels
{
    public class LoginPageViewModel : BindableBase
    {
        private readonly INavigationService navigationService;
        private IApplicationContext applicationContext;
        private bool passwordErrata;
        private bool attesaLogin;
        private bool isEnabled;

        public DelegateCommand SubmitCommand { get; private set; }
        public DelegateCommand PasswordDimenticata { get; private set; }
        public DelegateCommand InitCommand { get; private set; }

        public LoginPageViewModel(INavigationService navigationService, IApplicationContext applicationContext)
        {
            this.navigationService = navigationService;
            this.applicationContext = applicationContext;
            
            // ObservesCanExecute ties the command's executability to IsEnabled and refreshes it
            // whenever IsEnabled raises a change.
            SubmitCommand = new DelegateCommand(OnSubmit, CanSubmit).ObservesCanExecute(() => IsEnabled);
            PasswordDimenticata = new DelegateCommand(async () => await OnPasswordDimenticata());
            InitCommand = new DelegateCommand(OnInit);
            
        }

        private async Task OnPasswordDimenticata()
        {
            // The recovery link comes from the application context and opens in the system
            // browser.
            await Browser.OpenAsync(new Uri(applicationContext.GetLinkRecuperoPassword()));
        }

        public bool PasswordErrata
        {
            get => passwordErrata;
            set => SetProperty(ref passwordErrata, value);
        }

        public string Versione
        {
            // Recomputed from the application context on each read; no change notification is
            // raised for it.
            get { return "Versione:  " + applicationContext.GetVersion(); }
        }

        public bool AttesaLogin
        {
            get => attesaLogin;
            set => SetProperty(ref attesaLogin, value);
        }

        public string NomeUtente
        {
            get => nomeUtente;
            set
            {
                SetProperty(ref nomeUtente, value);
                // Example: NomeUtente "a" with an empty Password gives false, and both non-empty
                // gives true; a null NomeUtente makes the lifted comparison false.
                IsEnabled = nomeUtente?.Length > 0 && password.Length > 0;
            }
        }

        public string Password
        {
            get => password;
            set
            {
                SetProperty(ref password, value);
                IsEnabled = nomeUtente?.Length > 0 && password.Length > 0;
            }
        }
        public bool IsEnabled
        { 
            get=>isEnabled;
            set=>SetProperty(ref isEnabled, value);
        }

        public async void OnInit()
        {
            AttesaLogin = true;
            // Any non-null authentication counts as already logged in and bypasses the form.
            if (await applicationContext.GetAutentication() != null)
            {
                //Navigate to main page
                await navigationService.NavigateAsync("myapp:///MainTabbedPage?selectedTab=Biglietto");
            }
            AttesaLogin = false;
        }

        public async void OnSubmit()
        {
            PasswordErrata = false;
            AttesaLogin = true;
            if(await applicationContext.Login(NomeUtente, Password))
            {
                await navigationService.NavigateAsync("myapp:///MainTabbedPage?selectedTab=Biglietto");
                // Fields are cleared after navigation, which also sets IsEnabled back to false.
                NomeUtente = string.Empty;
                Password = string.Empty;
                AttesaLogin = false;
            }
            else
            {
                AttesaLogin = false;
                PasswordErrata = true;
                // Only the password is cleared on failure, so the user name stays for a retry
                // while IsEnabled drops to false.
                Password = string.Empty;
            }
         }

        private bool CanSubmit()
        {
            return IsEnabled;
        }

        /// <summary>
        /// Both fields start as empty strings rather than null, since both setters read
        /// password.Length.
        /// </summary>
        private string nomeUtente = string.Empty;

        private string password = string.Empty;
    }
}
