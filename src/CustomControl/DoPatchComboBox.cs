using System.Windows.Forms;

namespace DoPatch.CustomControl
{
    /// <summary>
    /// 更新程式使用的下拉選單。
    /// </summary>
    public class DoPatchComboBox : ComboBox
    {
    }
}
