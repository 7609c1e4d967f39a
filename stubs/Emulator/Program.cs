// Stand-in for the Windows Phone emulator: hosts the app on the phone stand-in, takes one command a
// line from standard input (type, tap, pick, back, start) and prints the screen as text after each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Emulator
{
    public static class Program
    {
        /// <summary>
        /// Options: --proxy URL sends the app's web requests through that proxy.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "--proxy")
            {
                WebRequest.DefaultWebProxy = new WebProxy(args[1]);
            }
            Device.Launch(() => new ObteTor.App());
            Print();
            string line;
            while (Device.Running && (line = Device.In.ReadLine()) != null)
            {
                Command(line.Split(' ', 3));
                Print();
            }
            if (Device.Running)
            {
                Device.Run(Device.Close);
            }
        }

        /// <summary>
        /// type NAME TEXT, tap NAME (a button, or an app bar button by its text), pick NAME N (row
        /// N of a list, tab N of a pivot), back, start.
        /// </summary>
        private static void Command(string[] words)
        {
            PhoneApplicationPage page = PhoneApplicationFrame.Root.Page;
            object target = words.Length < 2 ? null : page.FindName(words[1])
                ?? page.ApplicationBar?.Buttons.Cast<ApplicationBarIconButton>().FirstOrDefault(button => button.Text == words[1]);
            Selector list = target as Selector;
            list?.UpdateBindings();
            int row = -1;
            if (Device.Deactivated && words[0] != "back")
            {
                Console.WriteLine("The app is in the background: back returns to it.");
            }
            else if (words[0] == "type" && target is TextBox box)
            {
                Device.Run(() => box.Text = words.Length > 2 ? words[2] : "");
            }
            else if (words[0] == "tap" && target is Button button)
            {
                Device.Run(button.RaiseClick);
            }
            else if (words[0] == "tap" && target is ApplicationBarIconButton barButton)
            {
                Device.Run(barButton.RaiseClick);
            }
            else if (words[0] == "pick" && list != null && int.TryParse(words.Last(), out row) && row >= 0 && row < list.Rows.Count)
            {
                Device.Run(() => list.SelectedItem = list.Rows[row]);
            }
            else if (words[0] == "back" || words[0] == "start")
            {
                Device.Run(words[0] == "back" ? Device.Back : Device.Start);
            }
            else
            {
                Console.WriteLine("Not on this screen: " + string.Join(" ", words));
            }
        }

        private static void Print()
        {
            if (!Device.Running || Device.Deactivated)
            {
                Console.WriteLine(Device.Running ? "(the app is in the background)" : "(the app is closed)");
                return;
            }
            PhoneApplicationPage page = PhoneApplicationFrame.Root.Page;
            var screen = new StringBuilder("== " + page.GetType().Name + " ==\n");
            Draw(page, screen);
            if (page.ApplicationBar != null)
            {
                screen.AppendLine("AppBar: " + string.Join(" ", page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Select(button => "[" + button.Text + "]")));
            }
            Console.Write(screen);
        }

        /// <summary>
        /// The visible elements in order, a pivot's headers (the selected one between stars) and
        /// its selected tab, a list's rows built from its template.
        /// </summary>
        private static void Draw(object element, StringBuilder screen)
        {
            if (element is FrameworkElement shown)
            {
                if (shown.Visibility == Visibility.Collapsed)
                {
                    return;
                }
                shown.UpdateBindings();
            }
            switch (element)
            {
                case Pivot pivot:
                    object tab = pivot.SelectedItem ?? pivot.Items[0];
                    screen.AppendLine(string.Join(" | ", pivot.Items.Cast<PivotItem>().Select(item => item == tab ? "*" + item.Header + "*" : "" + item.Header)));
                    Draw(tab, screen);
                    break;
                case TextBox box:
                    screen.AppendLine(box.Name + ": " + box.Text);
                    break;
                case Button button:
                    screen.AppendLine("[" + button.Content + "]");
                    break;
                case TextBlock block:
                    screen.AppendLine(block.Text);
                    break;
                case ProgressBar _:
                    screen.AppendLine("(loading)");
                    break;
                case ItemsControl list:
                    List<object> rows = list.Rows;
                    for (int i = 0; i < rows.Count; i++)
                    {
                        FrameworkElement row = list.ItemTemplate.LoadContent();
                        row.DataContext = rows[i];
                        var texts = new StringBuilder();
                        Draw(row, texts);
                        screen.AppendLine(i + ": " + texts.ToString().Trim().Replace("\n", " "));
                    }
                    break;
                case Panel panel:
                    panel.Children.ForEach(child => Draw(child, screen));
                    break;
                case ContentControl control:
                    Draw(control.Content, screen);
                    break;
            }
        }
    }
}
