using System;
using System.Windows;
using System.Windows.Media.Imaging;
using ObsaTra.Dialogs;

namespace ObsaTra
{
    public static class Fun
    {
        /// <summary>
        /// An alert, not yet shown. Its button closes it with true; unless the button is "OK",
        /// a "NO" button closes it with false. icon names an image in Assets.
        /// </summary>
        public static AlertDialog Alert(string title, string message, string buttonText, string icon = null)
        {
            var win = new AlertDialog { Title = title };
            win.lblMessage.Text = message;
            win.btnYes.Content = buttonText;
            if (buttonText == "OK")
            {
                win.btnNo.Visibility = Visibility.Collapsed;
            }
            if (icon != null)
            {
                win.imgIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/" + icon));
                win.imgIcon.Visibility = Visibility.Visible;
            }
            return win;
        }
    }
}
