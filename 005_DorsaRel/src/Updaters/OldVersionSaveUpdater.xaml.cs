/*
 * Provides a WPF control that lets the user save a copy of the client installer at a path chosen
 * in a save dialog and then opens the folder holding it. WarningText builds a localized message
 * naming the installer file, and UserName returns the current Windows user name.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DorsaRel.Localization;
using UpdaterCommon;
using Logger = UpdaterCommon.Logger;

namespace DorsaRel.Updaters
{
    /// <summary>
    /// Interaction logic for OldVersionSaveUpdater.xaml
    /// </summary>
    public partial class OldVersionSaveUpdater : UserControl
    {
        private readonly string _clientInstallerPath;

        public string UserName => Environment.UserName;


        public OldVersionSaveUpdater(string clientInstallerPath)
        {
            // Set before InitializeComponent, so WarningText already has a path if it is read
            // while the XAML loads.
            _clientInstallerPath = clientInstallerPath;
            InitializeComponent();
        }

        public string WarningText
        {
            get
            {
                // Looks up the string for the current UI culture and falls back to the compiled-in
                // property when none is found. {0} gets only the installer's file name, for
                // example ClientSetup.exe.
                var resString = Localization.Localization.ResourceManager.GetString("OldVersionUpdateWarningFormatString",
                    Thread.CurrentThread.CurrentUICulture);
                if (resString == null)
                    resString = Localization.Localization.OldVersionUpdateWarningFormatString;
                return string.Format(resString, Path.GetFileName(_clientInstallerPath));
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.SaveFileDialog
            {
                FileName = Path.GetFileName(_clientInstallerPath),
                InitialDirectory = @"C:\"
            };
            // Cancelling the dialog returns with nothing copied.
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            try
            {
                // Overwrites an existing file of the same name. A copy or open error is only
                // logged, with no message shown to the user.
                File.Copy(_clientInstallerPath, dialog.FileName, true);

                var directoryName = Path.GetDirectoryName(dialog.FileName);
                if (directoryName == null)
                    return;

                System.Diagnostics.Process.Start(directoryName);
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Error when copying the installer or open folder" + ex);
            }
        }
    }
}
