/*
 * Lets other threads change WinForms forms and controls, including ThreeColorButton. Every method
 * follows one pattern. When the control's InvokeRequired is true, the method wraps itself in a
 * private delegate with the same signature and hands it and its arguments to Control.Invoke.
 * Invoke runs the same method again on the control's own thread, where InvokeRequired is false and
 * the else branch sets the property. Invoke is synchronous, so the caller waits until the UI
 * thread has made the change, and an exception thrown there reaches the caller.
 */
using DoPatch.CustomControl;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DoPatch.Tools
{
    /// <summary>
    /// 解決跨執行緒存取Control的attribute
    /// </summary>
    public static class SafeChangeControlTool
    {
        #region Delegate

        // Form
        private delegate void deg_SafeChangeForm(Form form);

        // Label
        private delegate void deg_SafeChangeLabelText(Label label, string message);

        //Button
        private delegate void deg_SafeChangeBtnEnable(Button btn, bool enable);
        /// <summary>
        /// These delegate types only give Invoke a target shaped like each method. One type can
        /// serve several methods with the same parameters, as deg_SafeChangeBarValue and
        /// deg_SafeChangeBtnImage each do.
        /// </summary>
        private delegate void deg_SafeChangeBtnText(Button btn, string message);
        private delegate void deg_SafeChangeBtnClickable(ThreeColorButton btn, bool enable);
        private delegate void deg_SafeChangeBtnImage(ThreeColorButton btn, Image image);
        /// <summary>
        /// These delegates carry the LightState so the re-entered call can choose which of the
        /// three state images to set.
        /// </summary>
        private delegate void deg_SafeChangeTCBtnState(ThreeColorButton btn, ThreeColorButton.LightState state);
        private delegate void deg_SafeChangeTCBtnImage(ThreeColorButton btn, ThreeColorButton.LightState state, Image image);

        // ProgressBar
        private delegate void deg_SafeChangeBarValue(ProgressBar bar , int number);

        // ComboBox
        private delegate void deg_SafeClearComboBox(ComboBox cbBox); 
        /// <summary>
        /// The item is typed as object, which matches what ComboBox.Items holds.
        /// </summary>
        private delegate void deg_SafeAddItemComboBox(ComboBox cbBox , System.Object obj); 
        private delegate void deg_SafeChangeSelectComBox(ComboBox cbBox, System.Object obj);

        #endregion

        // Form
        public static void CloseFormSafe(Form form)
        {
            // On the second, re-entered pass InvokeRequired is false, so the work happens in the
            // else branch. The caller must not be a thread the UI thread is waiting on, because
            // Invoke blocks until the UI thread runs the call.
            if (form.InvokeRequired == true)
            {
                deg_SafeChangeForm safeHandle = CloseFormSafe;
                form.Invoke(safeHandle, new object[] { form });
            }
            else
            {
                form.Close();
            }
        }

        public static void ShowFormSafe(Form form)
        {
            if (form.InvokeRequired == true)
            {
                deg_SafeChangeForm safeHandle = ShowFormSafe;
                form.Invoke(safeHandle, new object[] { form });
            }
            else
            {
                form.Show();
                // Taskbar visibility follows the form: it is set true after Show here and false
                // after Hide below.
                form.ShowInTaskbar = true;
            }
        }

        public static void HideFormSafe(Form form)
        {
            if (form.InvokeRequired == true)
            {
                deg_SafeChangeForm safeHandle = HideFormSafe;
                form.Invoke(safeHandle, new object[] { form });
            }
            else
            {
                form.Hide();
                form.ShowInTaskbar = false;
            }
        }

        // Progress Bar (Value)
        public static void ChangeBarMaximumSafe(ProgressBar bar, int max)
        {
            if (bar.InvokeRequired == true)
            {
                // Both bar setters share this delegate because they have the same (ProgressBar,
                // int) signature.
                deg_SafeChangeBarValue safeHandle = ChangeBarMaximumSafe;
                bar.Invoke(safeHandle, new object[] { bar, max });
            }
            else
            {
                // ProgressBar rejects a Value outside Minimum..Maximum, so when both change, call
                // this before ChangeBarValueSafe.
                bar.Maximum = max;
            }
        }

        public static void ChangeBarValueSafe(ProgressBar bar, int value)
        {
            if (bar.InvokeRequired == true)
            {
                deg_SafeChangeBarValue safeHandle = ChangeBarValueSafe;
                bar.Invoke(safeHandle, new object[] { bar, value });
            }
            else
            {
                // A value outside the bar's range throws on the UI thread, and Invoke passes that
                // exception back to the caller.
                bar.Value = value;
            }
        }

        // Label (text)
        public static void ChangeLableTextSafe(Label label, string message)
        {
            if (label.InvokeRequired == true)
            {
                deg_SafeChangeLabelText safeHandle = ChangeLableTextSafe;
                label.Invoke(safeHandle, new object[] { label, message });
            }
            else
            {
                label.Text = message;
            }
        }

        // Button
        public static void ChangeBtnEnableSafe(Button btn, bool enable)
        {
            if (btn.InvokeRequired == true)
            {
                deg_SafeChangeBtnEnable safeHandle = ChangeBtnEnableSafe;
                btn.Invoke(safeHandle, new object[] { btn, enable });
            }
            else
            {
                btn.Enabled = enable;
            }
        }

        public static void ChangeBtnTextSafe(Button btn, string message)
        {
            if (btn.InvokeRequired == true)
            {
                deg_SafeChangeBtnText safeHandle = ChangeBtnTextSafe;
                btn.Invoke(safeHandle, new object[] { btn, message });
            }
            else
            {
                btn.Text = message;
            }
        }

        public static void ChangeBtnClickableSafe(ThreeColorButton btn, bool clickable)
        {
            if (btn.InvokeRequired == true)
            {
                deg_SafeChangeBtnClickable safeHandle = ChangeBtnClickableSafe;
                btn.Invoke(safeHandle, new object[] { btn, clickable });
            }
            else
            {
                btn.ClickAbled = clickable;
            }
        }

        public static void ChangeBtnBackgroundImageSafe(ThreeColorButton btn, Image image)
        {
            if (btn.InvokeRequired == true)
            {
                deg_SafeChangeBtnImage safeHandle = ChangeBtnBackgroundImageSafe;
                btn.Invoke(safeHandle, new object[] { btn, image });
            }
            else
            {
                btn.BackgroundImage = image;
            }
        }

        public static void ChangeBtnImageSafe(ThreeColorButton btn, Image image)
        {
            if (btn.InvokeRequired == true)
            {
                deg_SafeChangeBtnImage safeHandle = ChangeBtnImageSafe;
                btn.Invoke(safeHandle, new object[] { btn, image });
            }
            else
            {
                btn.Image = image;
            }
        }

        // ThreeColorButton
        public static void ChangeTCBtnStateSafe(ThreeColorButton btn, ThreeColorButton.LightState state)
        {
            if (btn.InvokeRequired == true)
            {
                deg_SafeChangeTCBtnState safeHandle = ChangeTCBtnStateSafe;
                btn.Invoke(safeHandle, new object[] { btn, state });
            }
            else
            {
                btn.NowState = state;
            }
        }

        public static void ChangeTCBtnBackgroundImageSafe(ThreeColorButton btn, ThreeColorButton.LightState state, Image image)
        {
            if (btn.InvokeRequired == true)
            {
                deg_SafeChangeTCBtnImage safeHandle = ChangeTCBtnBackgroundImageSafe;
                btn.Invoke(safeHandle, new object[] { btn, state, image });
            }
            else
            {
                // Only Light, Normal and Dark are matched, so any other LightState value changes
                // nothing.
                switch( state )
                {
                    case ThreeColorButton.LightState.Light:
                        btn.BackgroundImage_Light = image;
                        break;
                    case ThreeColorButton.LightState.Normal:
                        btn.BackgroundImage_Normal = image;
                        break;
                    case ThreeColorButton.LightState.Dark:
                        btn.BackgroundImage_Dark = image;
                        break;
                }
            }
        }

        public static void ChangeTCBtnImageSafe(ThreeColorButton btn, ThreeColorButton.LightState state, Image image)
        {
            if (btn.InvokeRequired == true)
            {
                deg_SafeChangeTCBtnImage safeHandle = ChangeTCBtnImageSafe;
                btn.Invoke(safeHandle, new object[] { btn, state, image });
            }
            else
            {
                // Uses the same state mapping as the background method above, but sets the Image_
                // properties instead of the BackgroundImage_ ones.
                switch( state )
                {
                    case ThreeColorButton.LightState.Light:
                        btn.Image_Light = image;
                        break;
                    case ThreeColorButton.LightState.Normal:
                        btn.Image_Normal = image;
                        break;
                    case ThreeColorButton.LightState.Dark:
                        btn.Image_Dark = image;
                        break;
                }
            }
        }

        // ComboBox
        public static void ClearComboBox(ComboBox cbBox)
        {
            if (cbBox.InvokeRequired == true)
            {
                deg_SafeClearComboBox safeHandle = ClearComboBox;
                cbBox.Invoke(safeHandle, new object[] { cbBox });
            }
            else
            {
                cbBox.Items.Clear();
            }
        }

        public static void AddItemComboBox(ComboBox cbBox, System.Object obj)
        {
            if (cbBox.InvokeRequired == true)
            {
                deg_SafeAddItemComboBox safeHandle = AddItemComboBox;
                cbBox.Invoke(safeHandle, new object[] { cbBox, obj });
            }
            else
            {
                cbBox.Items.Add(obj);
            }
        }

        public static void ChangeSelectComBox(ComboBox cbBox, System.Object obj)
        {
            if (cbBox.InvokeRequired == true)
            {
                deg_SafeChangeSelectComBox safeHandle = ChangeSelectComBox;
                cbBox.Invoke(safeHandle, new object[] { cbBox, obj });
            }
            else
            {
                // The selection is matched against items already in the list, so obj should be
                // added first, for instance through AddItemComboBox.
                cbBox.SelectedItem = obj;
            }
        }
    }
}
