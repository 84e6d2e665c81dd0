using System;
using System.Drawing;
using System.Windows.Forms;

namespace DoPatch.CustomControl
{
    /// <summary>
    /// 有亮、暗、一般三種圖的按鈕。ClickAbled 為 false 時點擊無效。
    /// </summary>
    public class ThreeColorButton : Button
    {
        public enum LightState { None, Normal, Dark, Light }

        public Image BackgroundImage_Light { get; set; }
        public Image BackgroundImage_Dark { get; set; }
        public Image BackgroundImage_Normal { get; set; }
        public Image Image_Light { get; set; }
        public Image Image_Dark { get; set; }
        public Image Image_Normal { get; set; }
        public LightState NowState { get; set; }
        public bool ClickAbled { get; set; } = true;

        protected override void OnClick(EventArgs e)
        {
            // While ClickAbled is false the Click event is never raised, so handlers need no check
            // of their own.
            if (ClickAbled)
            {
                base.OnClick(e);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // A button in state None, or one that cannot be clicked, keeps its images when the
            // mouse passes over it.
            if (ClickAbled && NowState != LightState.None)
            {
                SetState(LightState.Light, BackgroundImage_Light, Image_Light);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (ClickAbled && NowState != LightState.None)
            {
                SetState(LightState.Normal, BackgroundImage_Normal, Image_Normal);
            }
        }

        private void SetState(LightState state, Image backgroundImage, Image image)
        {
            NowState = state;
            BackgroundImage = backgroundImage;
            Image = image;
        }
    }
}
