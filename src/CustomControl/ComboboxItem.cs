namespace DoPatch.CustomControl
{
    /// <summary>
    /// 下拉選單的項目：Value 為資料，選單顯示 Text。
    /// </summary>
    public class ComboboxItem
    {
        public object Value { get; }
        public string Text { get; }

        public ComboboxItem(object value, string text)
        {
            Value = value;
            Text = text;
        }

        /// <summary>
        /// The combo box shows an item through ToString, so the list displays Text and never Value.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
}
