using System.Windows.Forms;

namespace DoPatch.CustomControl
{
    /// <summary>
    /// 更新程式使用的進度條。
    /// </summary>
    public class DoPatchProgressBar : ProgressBar
    {
    }
}
