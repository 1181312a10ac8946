/*
 * Declares eight commands as static readonly fields, so each is one shared instance: a menu item
 * and a command binding that name the same field reach the same handler. The first constructor
 * argument is the text a bound menu item can show, and the second is the command's name.
 */
using System.Windows.Input;

namespace ObsaTra
{
    /// <summary>
    /// The commands that the window's CommandBindings and menus name.
    /// </summary>
    public static class CustomCommands
    {
        public static readonly RoutedUICommand AddFiles = new RoutedUICommand("Add Files", "AddFiles", typeof(CustomCommands));
        public static readonly RoutedUICommand ExitApp = new RoutedUICommand("Exit", "ExitApp", typeof(CustomCommands));
        public static readonly RoutedUICommand SaveCsv = new RoutedUICommand("Save CSV", "SaveCsv", typeof(CustomCommands));
        public static readonly RoutedUICommand RunApp = new RoutedUICommand("Start Counting", "RunApp", typeof(CustomCommands));
        public static readonly RoutedUICommand Help = new RoutedUICommand("Help", "Help", typeof(CustomCommands));
        public static readonly RoutedUICommand Settings = new RoutedUICommand("Settings", "Settings", typeof(CustomCommands));
        public static readonly RoutedUICommand FiltersData = new RoutedUICommand("Filter Data", "FiltersData", typeof(CustomCommands));
        public static readonly RoutedUICommand FiltersFile = new RoutedUICommand("Filter Files", "FiltersFile", typeof(CustomCommands));
    }
}
