/*
 * Settings screen for installing or uninstalling a printing service and showing its state. Each
 * action disables both buttons, runs a PrintingService call on a worker task, and passes the
 * returned status code to getServiceInfo, which sets the buttons, status icon and text. The
 * constructor copies config if it exists before creating the service and running a first status
 * check. Clicking the status icon asks the service for a crash report.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using GARDETIA.Services;
using GARDETIA.Style;

namespace GARDETIA.Home
{
    public partial class SettingForm : Form
    {
        PrintingService printingService;
        public SettingForm()
        {
            InitializeComponent();
            ControlsStyle.PanelBackground(this.PP, 0, 4);
            ControlsStyle.PanelBackground(this.P1, 1, 4);
            PrintingService.CopyConfigIfExists();
            printingService = new PrintingService();
            CheckInfo();
        }

        private async void CheckInfo(bool ShowText = true)
        {
            DisableButtons(false);
            // The query runs off the UI thread so the form stays responsive; after the await the
            // code resumes on the UI thread.
            int good = await Task.Run(() => { return printingService.GetInfo(this, ShowText); });
            // Both buttons are enabled here, then getServiceInfo narrows them to the returned
            // status.
            SafeInvoke(btn_InstallPrintingService, delegate
            {
                btn_UninstallPrintingService.Enabled = btn_InstallPrintingService.Enabled = true;
            });
            getServiceInfo(good);
        }
        private async void btn_PrintingService_Click(object sender, EventArgs e)
        {
            // The relative path is resolved against the current working directory.
            img_Status.Image = Image.FromFile("SystemFiles/Win8/Dashboard/loading.gif");
            DisableButtons(false);
            SafeInvoke(txt_Status, delegate
            {
                txt_Status.Text = "Please Wait ...";
            });
            int good = await Task.Run(() => { return printingService.InstallPrintingService(this, false); });
            SafeInvoke(btn_InstallPrintingService, delegate
            {
                btn_UninstallPrintingService.Enabled = btn_InstallPrintingService.Enabled = true;
            });
            getServiceInfo(good);
        }
        private void DisableButtons(bool flag)
        {
            btn_InstallPrintingService.Enabled = flag;
            btn_UninstallPrintingService.Enabled = flag;
        }

        private async void getServiceInfo(int good)
        {
            // NotInstalled enables only install, Stopped enables both, Running enables only
            // uninstall, and any other code enables neither.
            if (good == PrintingService.NotInstalled || good == PrintingService.Stopped)
                btn_InstallPrintingService.Enabled = true;
            else
                btn_InstallPrintingService.Enabled = false;
            if (good == PrintingService.Running || good == PrintingService.Stopped)
                btn_UninstallPrintingService.Enabled = true;
            else
                btn_UninstallPrintingService.Enabled = false;

            // Only Running shows the tick; every other code, NotInstalled included, shows the
            // warning icon and the same text.
            if (good == PrintingService.Running)
            {
                img_Status.Image = Properties.Resources.TickNew;
                SafeInvoke(txt_Status, delegate
                {
                    txt_Status.Text = "Service is Running.";
                });
            }
            else
            {
                img_Status.Image = Properties.Resources.WarningNew;
                SafeInvoke(txt_Status, delegate
                {
                    txt_Status.Text = "Service Exist or Stopped.";
                });
            }
            img_Status.Visible = true;
        }

        /// <summary>
        /// Off the UI thread the action is marshalled only if the handle exists; otherwise it is
        /// dropped. On the UI thread it runs inline.
        /// </summary>
        public void SafeInvoke(Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                if (control.IsHandleCreated)
                {
                    control.Invoke(action);
                }
            }
            else
            {
                action();
            }
        }

        private void PP_Resize(object sender, EventArgs e)
        {
            // Zero-sized panels, as when minimised, are skipped.
            if (PP.Width > 0 && PP.Height > 0)
            {
                ControlsStyle.HeaderLabelStyle(this.LLL, P1);
            }
        }

        private async void img_Status_Click(object sender, EventArgs e)
        {
            await printingService.ShowCrashReportAsync();
        }

        private async void btn_UninstallPrintingService_Click(object sender, EventArgs e)
        {
            bool? yes = BeautifulDialog.Show("Are You Sure ?!!", "UnInstall Printing Service?", DialogType.Warning, true, RightToLeft.No, "", "");
            // The dialog returns a nullable bool; null or false leaves everything unchanged.
            if (yes != null && yes == true)
            {
                img_Status.Image = Image.FromFile("SystemFiles/Win8/Dashboard/loading.gif");
                DisableButtons(false);
                int good = await Task.Run(() => { return printingService.UnInstallBackUpService(this); });
                // The buttons stay disabled until this call sets them from the returned status.
                getServiceInfo(good);
            }
        }
    }
}
