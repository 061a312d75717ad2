/*
 * Holds four settable static DelegateCommand slots for cancel, commit, default and help; each
 * stays null until assigned.
 */
using System.Windows;
using RPlusPluginCommon.Interfaces;
using Solvimex.Utility.Misc;
namespace RPlusPlugin.RPlusUI
{
    public static class PluginCommands
    {
        public static DelegateCommand CancelCommand { get; set; }

        public static DelegateCommand CommitCommand { get; set; }

        public static DelegateCommand DefaultCommand { get; set; }

        public static DelegateCommand HelpCommand { get; set; }
    }
}
