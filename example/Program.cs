namespace DesktopAlert.Example
{
    using System;
    using System.Windows;

    /// <summary>
    /// An alert that shows one message.
    /// </summary>
    public class MessageAlert : DesktopAlertBase
    {
        public MessageAlert(string message)
        {
            // BeginAlert places the window from Width and Height.
            Width = 300;
            Height = 100;
            Content = message;
        }
    }

    public static class Program
    {
        /// <summary>
        /// Shows the first argument, or a default text, and exits once the alert has hidden.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application app = new Application();
            MessageAlert alert = new MessageAlert(args.Length > 0 ? args[0] : "Hello from DesktopAlert");
            alert.IsVisibleChanged += (sender, e) =>
            {
                if (!alert.IsVisible)
                    app.Shutdown();
            };

            alert.SetFadeoutDelay(5);
            alert.BeginAlert();
            alert.EndAlert();
            app.Run();
        }
    }
}
