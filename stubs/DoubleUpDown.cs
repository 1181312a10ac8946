// Stand-in for Xceed.Wpf.Toolkit (Extended.Wpf.Toolkit, not served here): only the DoubleUpDown
// that MainWindow.xaml uses, built from a TextBox and two RepeatButtons.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A number box. The user types a number or steps it by Increment, never below Minimum. An
    /// empty box gives a null Value; text that is not a number is put back to the last Value.
    /// </summary>
    public class DoubleUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(DoubleUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DoubleUpDown)d).ShowValue()));

        private readonly TextBox textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        public DoubleUpDown()
        {
            var up = new RepeatButton { Content = "▲", FontSize = 6 };
            var down = new RepeatButton { Content = "▼", FontSize = 6 };
            up.Click += (s, e) => this.Step(this.Increment);
            down.Click += (s, e) => this.Step(-this.Increment);
            var buttons = new UniformGrid { Rows = 2, Width = 16 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);
            var panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(this.textBox);
            this.Content = panel;
            this.textBox.LostFocus += (s, e) => this.ReadText();
            this.textBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    this.ReadText();
                }
            };
        }

        public double? Value
        {
            get { return (double?)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Minimum, Increment and FormatString are plain properties in this stub, unlike Xceed,
        /// where they are dependency properties, so here they cannot be bound or styled, and
        /// changing FormatString does not redraw the text until Value changes or the box is read.
        /// </summary>
        public double Minimum { get; set; } = double.MinValue;

        public double Increment { get; set; } = 1;

        public string FormatString { get; set; } = "";

        private void Step(double by)
        {
            this.Value = Math.Max(this.Minimum, (this.Value ?? 0) + by);
        }

        private void ReadText()
        {
            double number;
            if (string.IsNullOrWhiteSpace(this.textBox.Text))
            {
                this.Value = null;
            }
            else if (double.TryParse(this.textBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                this.Value = Math.Max(this.Minimum, number);
            }
            this.ShowValue();
        }

        private void ShowValue()
        {
            this.textBox.Text = this.Value.HasValue ? this.Value.Value.ToString(this.FormatString, CultureInfo.CurrentCulture) : "";
        }
    }
}
