using System;
using AppControlloBiglietti.Controls;
using AppControlloBiglietti.Service;
using Xamarin.Forms;

namespace AppControlloBiglietti.Views
{
    public partial class SelezionaDiscesa : CalrotroContentPage
    {
        public SelezionaDiscesa()
        {
            // Hides the keyboard whenever a string sender publishes "Notify" on "Discesa";
            // subscribed before InitializeComponent, never unsubscribed here.
            MessagingCenter.Subscribe<string, string>("Discesa", "Notify", (sender, arg) =>
            {
                DependencyService.Get<IKeyboardInteractions>().HideKeyboard();
            });

            InitializeComponent();
        }
    }
}
