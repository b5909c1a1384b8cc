/*
 * Builds a WPF main window with two buttons. One shows a single Scan Wizard that is kept between
 * closes. The other opens a modal options dialog around a new XOptionScan page, with Apply, OK and
 * Default buttons that call its handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WSAScanWzd;

namespace Example
{
    /// <summary>
    /// The host program's part: a main window that shows the Scan Wizard and an options window
    /// with the Scan option page.
    /// </summary>
    public static class Program
    {
        private static WSSingleScanWZD s_Wizard;

        [STAThread]
        public static void Main()
        {
            // Closing the main window ends Application.Run, even while the hidden wizard still
            // exists.
            Application app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            Window main = new Window { Title = "Cards", Width = 240, Height = 130, Content = panel };

            // The wizard only hides when closed, so the one instance is shown again.
            AddButton(panel, "Scan Wizard", delegate
            {
                // The wizard is created on the first click. Later clicks show the same instance
                // again.
                if (s_Wizard == null)
                    s_Wizard = new WSSingleScanWZD { Owner = main };
                s_Wizard.Show();
            });
            AddButton(panel, "Options", delegate { ShowOptions(main); });

            app.Run(main);
        }

        private static void ShowOptions(Window owner)
        {
            // A new page is created each time the dialog opens, so the page keeps no state between
            // openings.
            XOptionScan option = new XOptionScan(null);
            Window dlg = new Window { Title = option.OptionCaption, Owner = owner, SizeToContent = SizeToContent.WidthAndHeight };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            AddButton(buttons, "Apply", delegate { option.OnApply(); });
            // Only OK closes the dialog after calling the page. Closing the window frame calls
            // none of the three handlers.
            AddButton(buttons, "OK", delegate { option.OnOK(); dlg.Close(); });
            AddButton(buttons, "Default", delegate { option.OnDefault(); });

            StackPanel content = new StackPanel();
            // The cast requires OptionUI to be a WPF UIElement. Any other object throws
            // InvalidCastException here.
            content.Children.Add((UIElement)option.OptionUI);
            content.Children.Add(buttons);
            dlg.Content = content;
            dlg.ShowDialog();
        }

        private static void AddButton(Panel panel, string strCaption, RoutedEventHandler click)
        {
            Button btn = new Button { Content = strCaption, MinWidth = 75, Margin = new Thickness(4) };
            btn.Click += click;
            panel.Children.Add(btn);
        }
    }
}
