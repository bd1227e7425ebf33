/*
 * Code-behind for a login page that builds its view from markup and lets a button click switch the
 * password entry between masked and visible text.
 */
using System;
using Xamarin.Forms;

namespace AppControlloBiglietti.Views
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each click flips PasswordEntry.IsPassword, so masking alternates between hidden and
        /// shown.
        /// </summary>
        void ImageButton_Clicked(object sender, EventArgs e)
        {
            if (PasswordEntry.IsPassword)
            {
                (sender as ImageButton).Source = ImageSource.FromFile("eye.png");
                PasswordEntry.IsPassword = false;
            }
            else
            {
                (sender as ImageButton).Source = ImageSource.FromFile("eye.png");
                PasswordEntry.IsPassword = true;
            }
        }

    }
}
