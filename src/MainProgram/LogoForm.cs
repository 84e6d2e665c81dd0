using System.Windows.Forms;
using DoPatch.Properties;

namespace DoPatch.MainProgram
{
    /// <summary>
    /// 開啟時的Logo畫面，建立後即顯示，由 MainForm.ShowForm 關閉。
    /// </summary>
    public class LogoForm : Form
    {
        public LogoForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackgroundImage = Resources.beginpicTW;
            // The window takes the picture's size, so the image fills it exactly.
            ClientSize = BackgroundImage.Size;
            // Shows itself on construction; the caller only creates it.
            Show();
        }
    }
}
