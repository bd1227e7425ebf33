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
            // Hides the keyboard whenever a string sender publishes "Notify"; subscribed before
            // InitializeComponent, with the page as subscriber, so it ends with the page.
            MessagingCenter.Subscribe<string, string>(this, "Notify", (sender, arg) =>
            {
                DependencyService.Get<IKeyboardInteractions>().HideKeyboard();
            });

            InitializeComponent();
        }
    }
}
