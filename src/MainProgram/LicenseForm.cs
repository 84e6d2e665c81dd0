/*
 * Shows the service terms loaded from license.txt when the form loads, and hides the form when its
 * button is clicked.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DoPatch.Tools;

namespace DoPatch.MainProgram
{
	public partial class LicenseForm : Form
	{
		public LicenseForm()
		{
			InitializeComponent();
		}

		private void LicenseForm_Load(object sender, EventArgs e)
		{
			SetLicenseText();
		}

		/// <summary>
		/// 讀取服務條款內容。
		/// </summary>
		private void SetLicenseText()
		{
			// The path is relative, so it resolves against the current working directory. If the
			// file is missing, the box keeps its empty text.
			if (File.Exists("license.txt"))
			{
				using (FileStream fs = new FileStream("license.txt", FileMode.Open, FileAccess.Read))
				{
					rtb_LicenseContent.Text = StreamHelper.Instance.GetTextContent(fs);
				}
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			this.Hide();
		}
	}
}
