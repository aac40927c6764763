using GARDETIA.Style;
using System.IO;
using System.Media;
using System.Windows.Forms;

namespace GARDETIA.Jalmetro2024.Global24
{
    /// <summary>
    /// Notices of a POS form: shown as a CustomAlertBox at the corner of the screen, so the cashier
    /// is not stopped by a dialog. Errors and warnings sound unless muted.
    /// </summary>
    public static class Messages
    {
        public static void Show(POSFORM form, string msg, bool errorMessage = false, bool WithoutMute = false, bool warningMessage = false, Control focusControl = null)
        {
            var type = errorMessage ? CustomAlertBox.enmType.Error
                : warningMessage ? CustomAlertBox.enmType.Warning
                : CustomAlertBox.enmType.Success;
            new CustomAlertBox(null, null).showAlert(msg, type);

            if (WithoutMute && (errorMessage || warningMessage))
            {
                try
                {
                    string sound = errorMessage ? "SystemFiles/Sounds/Alarm.wav" : "SystemFiles/Sounds/Beep.wav";
                    if (File.Exists(sound)) new SoundPlayer(sound).Play();
                }
                catch { }
            }
            focusControl?.Focus();
        }

        public static void ShowError(POSFORM form, string msg, bool WithSound = true, bool isWarning = false, Control focusControl = null)
        {
            Show(form, msg, !isWarning, WithSound, isWarning, focusControl);
        }
    }
}
