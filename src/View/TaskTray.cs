/*
 * Puts a Windows Forms NotifyIcon in the tray as soon as it is constructed, with a localized
 * context menu. The menu has a Settings submenu of three toggles that save straight to the user
 * settings, plus Show, Refresh and Quit. Show (also reached by double-clicking the icon) and
 * Refresh only raise events, which App connects to the status window, so the tray holds no
 * reference to that window. Quit and Show check App's static flags, and Dispose must be called on
 * exit to remove the icon.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Windows;
using DsMonitor.Properties;
using DsMonitor.Model;
using DsMonitor.ViewModel;
using System.Drawing;

namespace DsMonitor.View
{
    public class TaskTray
    {
        private NotifyIcon notifyIcon;

        public event EventHandler PrinterInfomationWindowShow;

        public event EventHandler PrinterInfomationWindowRefrash;

        /// <summary>
        /// Set by App after construction; while it is null, Quit does nothing.
        /// </summary>
        public PrinterMonitor PrinterMonitor { get; set; }

        public TaskTray()
        {
            notifyIcon = new NotifyIcon();
            // Each menu and tooltip text falls back to the English text shown here when the
            // language file lacks the key.
            notifyIcon.Text = I18nRepository.Get("TaskTray", "Title", "DS monitor");
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            // GetManifestResourceStream returns null for a name with no matching embedded
            // resource, and the Icon constructor then throws, so this name must match the
            // project's embedded icon.
            notifyIcon.Icon = new Icon(myAssembly.GetManifestResourceStream("DsMonitor.dsm.ico"));
            notifyIcon.Visible = true;

            ContextMenuStrip menuStrip = new ContextMenuStrip();
            CreateMainMenu(menuStrip);
            notifyIcon.ContextMenuStrip = menuStrip;

            notifyIcon.MouseDoubleClick += new MouseEventHandler(notifyIcon_MouseDoubleClick);
        }

        public void Dispose()
        {
            notifyIcon.Dispose();
        }

        /// <summary>
        /// The constructor already makes the icon visible; this only restores visibility if it was
        /// turned off.
        /// </summary>
        public void ShowNotifyIcon()
        {
            if (!notifyIcon.Visible)
            {
                notifyIcon.Visible = true;
            }
        }

        private void CreateMainMenu(ContextMenuStrip menuStrip)
        {
            ToolStripMenuItem settingMenuItem = new ToolStripMenuItem();
            settingMenuItem.Text = I18nRepository.Get("TaskTray", "SettingMenu", "Settings...(&S)");
            CreateSettingSubMenu(settingMenuItem);
            menuStrip.Items.Add(settingMenuItem);

            ToolStripMenuItem showMenuItem = new ToolStripMenuItem();
            showMenuItem.Text = I18nRepository.Get("TaskTray", "ShowInfomationViewMenu", "Show Printer status(&P)");
            showMenuItem.Click += new EventHandler(showMenuItem_Click);
            menuStrip.Items.Add(showMenuItem);

            ToolStripMenuItem refreshMenuItem = new ToolStripMenuItem();
            refreshMenuItem.Text = I18nRepository.Get("TaskTray", "RefreshMenu", "Refresh(&R)");
            refreshMenuItem.Click += new EventHandler(refreshMenuItem_Click);
            menuStrip.Items.Add(refreshMenuItem);

            ToolStripMenuItem quitMenuItem = new ToolStripMenuItem();
            quitMenuItem.Text = I18nRepository.Get("TaskTray", "QuitMenu", "Quit(&Q)");
            quitMenuItem.Click += new EventHandler(quitMenuItem_Click);
            menuStrip.Items.Add(quitMenuItem);
        }

        private void CreateSettingSubMenu(ToolStripMenuItem settingMenuItem)
        {
            ToolStripMenuItem statusCheckMenuItem = new ToolStripMenuItem();
            statusCheckMenuItem.Text = I18nRepository.Get("TaskTray", "StatusCheckMenu", "Status(&C)");
            // Check marks reflect the settings once, when the menu is built; nothing here reads
            // them again later.
            statusCheckMenuItem.Checked = Settings.Default.ErrorCheck;
            statusCheckMenuItem.Click += new EventHandler(statusMenuItem_Click);
            settingMenuItem.DropDownItems.Add(statusCheckMenuItem);

            ToolStripMenuItem firmwareCheckMenuItem = new ToolStripMenuItem();
            firmwareCheckMenuItem.Text = I18nRepository.Get("TaskTray", "FirmwareCheckMenu", "FW check(&F)");
            firmwareCheckMenuItem.Checked = Settings.Default.FirmwareCheck;
            firmwareCheckMenuItem.Click += new EventHandler(firmwareMenuItem_Click);
            settingMenuItem.DropDownItems.Add(firmwareCheckMenuItem);

            ToolStripMenuItem logonStartMenuItem = new ToolStripMenuItem();
            logonStartMenuItem.Text = I18nRepository.Get("TaskTray", "LogonStartMenu", "Starting at logon(&L)");
            logonStartMenuItem.Checked = Settings.Default.RunOnLogon;
            logonStartMenuItem.Click += new EventHandler(logonStartMenuItem_Click);
            settingMenuItem.DropDownItems.Add(logonStartMenuItem);
        }

        /// <summary>
        /// Flips the check mark, then copies it into the setting and saves at once; the other two
        /// toggles follow the same pattern.
        /// </summary>
        private void logonStartMenuItem_Click(object sender, EventArgs e)
        {
            ((ToolStripMenuItem)sender).Checked = !((ToolStripMenuItem)sender).Checked;

            // App reads RunOnLogon on the next /startup launch and quits early when it is off.
            Settings.Default.RunOnLogon = ((ToolStripMenuItem)sender).Checked;
            Settings.Default.Save();
        }

        private void firmwareMenuItem_Click(object sender, EventArgs e)
        {
            ((ToolStripMenuItem)sender).Checked = !((ToolStripMenuItem)sender).Checked;

            Settings.Default.FirmwareCheck = ((ToolStripMenuItem)sender).Checked;
            Settings.Default.Save();
        }

        private void statusMenuItem_Click(object sender, EventArgs e)
        {
            ((ToolStripMenuItem)sender).Checked = !((ToolStripMenuItem)sender).Checked;

            Settings.Default.ErrorCheck = ((ToolStripMenuItem)sender).Checked;
            Settings.Default.Save();
        }

        private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ShowWindowProc();
        }

        private void showMenuItem_Click(object sender, EventArgs e)
        {
            ShowWindowProc();
        }

        private void refreshMenuItem_Click(object sender, EventArgs e)
        {
            // With no subscriber, the click does nothing.
            if (PrinterInfomationWindowRefrash != null)
                PrinterInfomationWindowRefrash(this, EventArgs.Empty);
        }

        private void quitMenuItem_Click(object sender, EventArgs e)
        {
            // Quit is ignored without feedback while a scan is running.
            if (PrinterMonitor == null || PrinterMonitor.IsScanning) 
                return;

            // Set before Shutdown so App's error-dialog loop stops showing dialogs.
            App.IsShutdown = true;
            System.Windows.Application.Current.Shutdown();
        }

        private void ShowWindowProc()
        {
            // The window may open once startup has finished or while the error dialogs are
            // showing; clicks during the firmware load and first scan are dropped.
            if (!App.IsInisializeFinished && !App.IsShowErrNotificasionWindow)
                return;

            if (PrinterInfomationWindowShow != null)
                PrinterInfomationWindowShow(this, EventArgs.Empty);
        }
    }
}
