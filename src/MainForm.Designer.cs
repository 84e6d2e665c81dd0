namespace DoPatch {
    partial class MainForm {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置受控資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器
        /// 修改這個方法的內容。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.lab_TakeTime_1 = new System.Windows.Forms.Label();
            this.lab_DownloadState_1 = new System.Windows.Forms.Label();
            this.lab_DownloadStateHint_1 = new System.Windows.Forms.Label();
            this.bar_Download_1 = new System.Windows.Forms.ProgressBar();
            this.lab_Progress_1 = new System.Windows.Forms.Label();
            this.lab_TakeTimeAll = new System.Windows.Forms.Label();
            this.lab_DownloadStateAll = new System.Windows.Forms.Label();
            this.webBrowser_Main = new System.Windows.Forms.WebBrowser();
            this.lab_Progress_2 = new System.Windows.Forms.Label();
            this.bar_Download_2 = new System.Windows.Forms.ProgressBar();
            this.lab_TakeTime_2 = new System.Windows.Forms.Label();
            this.lab_DownloadStateHint_2 = new System.Windows.Forms.Label();
            this.lab_DownloadState_2 = new System.Windows.Forms.Label();
            this.lab_DownloadStateHint_4 = new System.Windows.Forms.Label();
            this.lab_DownloadState_4 = new System.Windows.Forms.Label();
            this.lab_Progress_4 = new System.Windows.Forms.Label();
            this.bar_Download_4 = new System.Windows.Forms.ProgressBar();
            this.lab_TakeTime_4 = new System.Windows.Forms.Label();
            this.lab_Progress_3 = new System.Windows.Forms.Label();
            this.bar_Download_3 = new System.Windows.Forms.ProgressBar();
            this.lab_DownloadStateHint_3 = new System.Windows.Forms.Label();
            this.lab_DownloadState_3 = new System.Windows.Forms.Label();
            this.lab_TakeTime_3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lab_Version = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lab_ProgressAll = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.btn_CreateAccount = new DoPatch.CustomControl.ThreeColorButton();
            this.btn_CheckAll = new DoPatch.CustomControl.ThreeColorButton();
            this.btn_StartGame = new DoPatch.CustomControl.ThreeColorButton();
            this.cbBox_WindowsIdx = new DoPatch.CustomControl.DoPatchComboBox();
            this.btn_License = new DoPatch.CustomControl.ThreeColorButton();
            this.btn_LicenseCheck = new DoPatch.CustomControl.ThreeColorButton();
            this.DPbar_DownloadAll = new DoPatch.CustomControl.DoPatchProgressBar();
            this.cbBox_LoginServer = new DoPatch.CustomControl.DoPatchComboBox();
            this.btn_Exit = new DoPatch.CustomControl.ThreeColorButton();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // lab_TakeTime_1
            // 
            this.lab_TakeTime_1.AutoSize = true;
            this.lab_TakeTime_1.BackColor = System.Drawing.Color.Transparent;
            this.lab_TakeTime_1.ForeColor = System.Drawing.Color.Black;
            this.lab_TakeTime_1.Location = new System.Drawing.Point(799, 185);
            this.lab_TakeTime_1.Name = "lab_TakeTime_1";
            this.lab_TakeTime_1.Size = new System.Drawing.Size(47, 12);
            this.lab_TakeTime_1.TabIndex = 9;
            this.lab_TakeTime_1.Text = "00:00:00";
            this.lab_TakeTime_1.Visible = false;
            // 
            // lab_DownloadState_1
            // 
            this.lab_DownloadState_1.AutoSize = true;
            this.lab_DownloadState_1.BackColor = System.Drawing.Color.Transparent;
            this.lab_DownloadState_1.ForeColor = System.Drawing.Color.Black;
            this.lab_DownloadState_1.Location = new System.Drawing.Point(740, 169);
            this.lab_DownloadState_1.Name = "lab_DownloadState_1";
            this.lab_DownloadState_1.Size = new System.Drawing.Size(53, 12);
            this.lab_DownloadState_1.TabIndex = 10;
            this.lab_DownloadState_1.Text = "目前狀態";
            this.lab_DownloadState_1.Visible = false;
            // 
            // lab_DownloadStateHint_1
            // 
            this.lab_DownloadStateHint_1.AutoSize = true;
            this.lab_DownloadStateHint_1.BackColor = System.Drawing.Color.Transparent;
            this.lab_DownloadStateHint_1.ForeColor = System.Drawing.Color.Black;
            this.lab_DownloadStateHint_1.Location = new System.Drawing.Point(738, 146);
            this.lab_DownloadStateHint_1.Name = "lab_DownloadStateHint_1";
            this.lab_DownloadStateHint_1.Size = new System.Drawing.Size(77, 12);
            this.lab_DownloadStateHint_1.TabIndex = 11;
            this.lab_DownloadStateHint_1.Text = "目前下載狀態";
            this.lab_DownloadStateHint_1.Visible = false;
            // 
            // bar_Download_1
            // 
            this.bar_Download_1.Location = new System.Drawing.Point(740, 200);
            this.bar_Download_1.Name = "bar_Download_1";
            this.bar_Download_1.Size = new System.Drawing.Size(106, 14);
            this.bar_Download_1.TabIndex = 12;
            this.bar_Download_1.Visible = false;
            // 
            // lab_Progress_1
            // 
            this.lab_Progress_1.AutoSize = true;
            this.lab_Progress_1.BackColor = System.Drawing.Color.Transparent;
            this.lab_Progress_1.ForeColor = System.Drawing.Color.Black;
            this.lab_Progress_1.Location = new System.Drawing.Point(740, 185);
            this.lab_Progress_1.Name = "lab_Progress_1";
            this.lab_Progress_1.Size = new System.Drawing.Size(53, 12);
            this.lab_Progress_1.TabIndex = 13;
            this.lab_Progress_1.Text = "單一進度";
            this.lab_Progress_1.Visible = false;
            // 
            // lab_TakeTimeAll
            // 
            this.lab_TakeTimeAll.AutoSize = true;
            this.lab_TakeTimeAll.BackColor = System.Drawing.Color.Transparent;
            this.lab_TakeTimeAll.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.lab_TakeTimeAll.Location = new System.Drawing.Point(527, 590);
            this.lab_TakeTimeAll.Name = "lab_TakeTimeAll";
            this.lab_TakeTimeAll.Size = new System.Drawing.Size(47, 12);
            this.lab_TakeTimeAll.TabIndex = 16;
            this.lab_TakeTimeAll.Text = "00:00:00";
            // 
            // lab_DownloadStateAll
            // 
            this.lab_DownloadStateAll.BackColor = System.Drawing.Color.Transparent;
            this.lab_DownloadStateAll.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.lab_DownloadStateAll.Location = new System.Drawing.Point(157, 590);
            this.lab_DownloadStateAll.Name = "lab_DownloadStateAll";
            this.lab_DownloadStateAll.Size = new System.Drawing.Size(369, 13);
            this.lab_DownloadStateAll.TabIndex = 19;
            this.lab_DownloadStateAll.Text = "(目前進度/總共進度)";
            this.lab_DownloadStateAll.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // webBrowser_Main
            // 
            this.webBrowser_Main.Location = new System.Drawing.Point(123, 203);
            this.webBrowser_Main.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser_Main.Name = "webBrowser_Main";
            this.webBrowser_Main.ScriptErrorsSuppressed = true;
            this.webBrowser_Main.Size = new System.Drawing.Size(597, 380);
            this.webBrowser_Main.TabIndex = 22;
            this.webBrowser_Main.Url = new System.Uri("http://news.example/Games/WE5/client/in.aspx?re=/Games/WE5/Client/i_patch.aspx", System.UriKind.Absolute);
            // 
            // lab_Progress_2
            // 
            this.lab_Progress_2.AutoSize = true;
            this.lab_Progress_2.BackColor = System.Drawing.Color.Transparent;
            this.lab_Progress_2.ForeColor = System.Drawing.Color.Black;
            this.lab_Progress_2.Location = new System.Drawing.Point(740, 256);
            this.lab_Progress_2.Name = "lab_Progress_2";
            this.lab_Progress_2.Size = new System.Drawing.Size(53, 12);
            this.lab_Progress_2.TabIndex = 35;
            this.lab_Progress_2.Text = "單一進度";
            this.lab_Progress_2.Visible = false;
            // 
            // bar_Download_2
            // 
            this.bar_Download_2.Location = new System.Drawing.Point(740, 271);
            this.bar_Download_2.Name = "bar_Download_2";
            this.bar_Download_2.Size = new System.Drawing.Size(106, 14);
            this.bar_Download_2.TabIndex = 34;
            this.bar_Download_2.Visible = false;
            // 
            // lab_TakeTime_2
            // 
            this.lab_TakeTime_2.AutoSize = true;
            this.lab_TakeTime_2.BackColor = System.Drawing.Color.Transparent;
            this.lab_TakeTime_2.ForeColor = System.Drawing.Color.Black;
            this.lab_TakeTime_2.Location = new System.Drawing.Point(799, 256);
            this.lab_TakeTime_2.Name = "lab_TakeTime_2";
            this.lab_TakeTime_2.Size = new System.Drawing.Size(47, 12);
            this.lab_TakeTime_2.TabIndex = 33;
            this.lab_TakeTime_2.Text = "00:00:00";
            this.lab_TakeTime_2.Visible = false;
            // 
            // lab_DownloadStateHint_2
            // 
            this.lab_DownloadStateHint_2.AutoSize = true;
            this.lab_DownloadStateHint_2.BackColor = System.Drawing.Color.Transparent;
            this.lab_DownloadStateHint_2.ForeColor = System.Drawing.Color.Black;
            this.lab_DownloadStateHint_2.Location = new System.Drawing.Point(738, 217);
            this.lab_DownloadStateHint_2.Name = "lab_DownloadStateHint_2";
            this.lab_DownloadStateHint_2.Size = new System.Drawing.Size(77, 12);
            this.lab_DownloadStateHint_2.TabIndex = 37;
            this.lab_DownloadStateHint_2.Text = "目前下載狀態";
            this.lab_DownloadStateHint_2.Visible = false;
            // 
            // lab_DownloadState_2
            // 
            this.lab_DownloadState_2.AutoSize = true;
            this.lab_DownloadState_2.BackColor = System.Drawing.Color.Transparent;
            this.lab_DownloadState_2.ForeColor = System.Drawing.Color.Black;
            this.lab_DownloadState_2.Location = new System.Drawing.Point(740, 240);
            this.lab_DownloadState_2.Name = "lab_DownloadState_2";
            this.lab_DownloadState_2.Size = new System.Drawing.Size(53, 12);
            this.lab_DownloadState_2.TabIndex = 36;
            this.lab_DownloadState_2.Text = "目前狀態";
            this.lab_DownloadState_2.Visible = false;
            // 
            // lab_DownloadStateHint_4
            // 
            this.lab_DownloadStateHint_4.AutoSize = true;
            this.lab_DownloadStateHint_4.BackColor = System.Drawing.Color.Transparent;
            this.lab_DownloadStateHint_4.ForeColor = System.Drawing.Color.Black;
            this.lab_DownloadStateHint_4.Location = new System.Drawing.Point(740, 375);
            this.lab_DownloadStateHint_4.Name = "lab_DownloadStateHint_4";
            this.lab_DownloadStateHint_4.Size = new System.Drawing.Size(77, 12);
            this.lab_DownloadStateHint_4.TabIndex = 48;
            this.lab_DownloadStateHint_4.Text = "目前下載狀態";
            this.lab_DownloadStateHint_4.Visible = false;
            // 
            // lab_DownloadState_4
            // 
            this.lab_DownloadState_4.AutoSize = true;
            this.lab_DownloadState_4.BackColor = System.Drawing.Color.Transparent;
            this.lab_DownloadState_4.ForeColor = System.Drawing.Color.Black;
            this.lab_DownloadState_4.Location = new System.Drawing.Point(742, 398);
            this.lab_DownloadState_4.Name = "lab_DownloadState_4";
            this.lab_DownloadState_4.Size = new System.Drawing.Size(53, 12);
            this.lab_DownloadState_4.TabIndex = 47;
            this.lab_DownloadState_4.Text = "目前狀態";
            this.lab_DownloadState_4.Visible = false;
            // 
            // lab_Progress_4
            // 
            this.lab_Progress_4.AutoSize = true;
            this.lab_Progress_4.BackColor = System.Drawing.Color.Transparent;
            this.lab_Progress_4.ForeColor = System.Drawing.Color.Black;
            this.lab_Progress_4.Location = new System.Drawing.Point(742, 414);
            this.lab_Progress_4.Name = "lab_Progress_4";
            this.lab_Progress_4.Size = new System.Drawing.Size(53, 12);
            this.lab_Progress_4.TabIndex = 46;
            this.lab_Progress_4.Text = "單一進度";
            this.lab_Progress_4.Visible = false;
            // 
            // bar_Download_4
            // 
            this.bar_Download_4.Location = new System.Drawing.Point(742, 429);
            this.bar_Download_4.Name = "bar_Download_4";
            this.bar_Download_4.Size = new System.Drawing.Size(106, 14);
            this.bar_Download_4.TabIndex = 45;
            this.bar_Download_4.Visible = false;
            // 
            // lab_TakeTime_4
            // 
            this.lab_TakeTime_4.AutoSize = true;
            this.lab_TakeTime_4.BackColor = System.Drawing.Color.Transparent;
            this.lab_TakeTime_4.ForeColor = System.Drawing.Color.Black;
            this.lab_TakeTime_4.Location = new System.Drawing.Point(801, 414);
            this.lab_TakeTime_4.Name = "lab_TakeTime_4";
            this.lab_TakeTime_4.Size = new System.Drawing.Size(47, 12);
            this.lab_TakeTime_4.TabIndex = 44;
            this.lab_TakeTime_4.Text = "00:00:00";
            this.lab_TakeTime_4.Visible = false;
            // 
            // lab_Progress_3
            // 
            this.lab_Progress_3.AutoSize = true;
            this.lab_Progress_3.BackColor = System.Drawing.Color.Transparent;
            this.lab_Progress_3.ForeColor = System.Drawing.Color.Black;
            this.lab_Progress_3.Location = new System.Drawing.Point(742, 333);
            this.lab_Progress_3.Name = "lab_Progress_3";
            this.lab_Progress_3.Size = new System.Drawing.Size(53, 12);
            this.lab_Progress_3.TabIndex = 43;
            this.lab_Progress_3.Text = "單一進度";
            this.lab_Progress_3.Visible = false;
            // 
            // bar_Download_3
            // 
            this.bar_Download_3.Location = new System.Drawing.Point(742, 348);
            this.bar_Download_3.Name = "bar_Download_3";
            this.bar_Download_3.Size = new System.Drawing.Size(106, 14);
            this.bar_Download_3.TabIndex = 42;
            this.bar_Download_3.Visible = false;
            // 
            // lab_DownloadStateHint_3
            // 
            this.lab_DownloadStateHint_3.AutoSize = true;
            this.lab_DownloadStateHint_3.BackColor = System.Drawing.Color.Transparent;
            this.lab_DownloadStateHint_3.ForeColor = System.Drawing.Color.Black;
            this.lab_DownloadStateHint_3.Location = new System.Drawing.Point(740, 300);
            this.lab_DownloadStateHint_3.Name = "lab_DownloadStateHint_3";
            this.lab_DownloadStateHint_3.Size = new System.Drawing.Size(77, 12);
            this.lab_DownloadStateHint_3.TabIndex = 41;
            this.lab_DownloadStateHint_3.Text = "目前下載狀態";
            this.lab_DownloadStateHint_3.Visible = false;
            // 
            // lab_DownloadState_3
            // 
            this.lab_DownloadState_3.AutoSize = true;
            this.lab_DownloadState_3.BackColor = System.Drawing.Color.Transparent;
            this.lab_DownloadState_3.ForeColor = System.Drawing.Color.Black;
            this.lab_DownloadState_3.Location = new System.Drawing.Point(742, 317);
            this.lab_DownloadState_3.Name = "lab_DownloadState_3";
            this.lab_DownloadState_3.Size = new System.Drawing.Size(53, 12);
            this.lab_DownloadState_3.TabIndex = 40;
            this.lab_DownloadState_3.Text = "目前狀態";
            this.lab_DownloadState_3.Visible = false;
            // 
            // lab_TakeTime_3
            // 
            this.lab_TakeTime_3.AutoSize = true;
            this.lab_TakeTime_3.BackColor = System.Drawing.Color.Transparent;
            this.lab_TakeTime_3.ForeColor = System.Drawing.Color.Black;
            this.lab_TakeTime_3.Location = new System.Drawing.Point(801, 333);
            this.lab_TakeTime_3.Name = "lab_TakeTime_3";
            this.lab_TakeTime_3.Size = new System.Drawing.Size(47, 12);
            this.lab_TakeTime_3.TabIndex = 39;
            this.lab_TakeTime_3.Text = "00:00:00";
            this.lab_TakeTime_3.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("新細明體", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.label1.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.label1.Location = new System.Drawing.Point(270, 623);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 16);
            this.label1.TabIndex = 67;
            this.label1.Text = "我已經詳讀並同意";
            // 
            // lab_Version
            // 
            this.lab_Version.BackColor = System.Drawing.Color.Transparent;
            this.lab_Version.Font = new System.Drawing.Font("新細明體", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.lab_Version.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.lab_Version.Location = new System.Drawing.Point(120, 628);
            this.lab_Version.Name = "lab_Version";
            this.lab_Version.Size = new System.Drawing.Size(125, 19);
            this.lab_Version.TabIndex = 70;
            this.lab_Version.Text = "Version #.#.#.a#";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(46)))), ((int)(((byte)(79)))));
            this.label2.Location = new System.Drawing.Point(49, 5);
            this.label2.Margin = new System.Windows.Forms.Padding(0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(44, 12);
            this.label2.TabIndex = 72;
            this.label2.Text = "伺服器";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(180)))), ((int)(((byte)(252)))));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.label2);
            this.panel1.Location = new System.Drawing.Point(582, 603);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(140, 23);
            this.panel1.TabIndex = 73;
            // 
            // lab_ProgressAll
            // 
            this.lab_ProgressAll.AutoSize = true;
            this.lab_ProgressAll.BackColor = System.Drawing.Color.Transparent;
            this.lab_ProgressAll.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.lab_ProgressAll.Location = new System.Drawing.Point(131, 591);
            this.lab_ProgressAll.Name = "lab_ProgressAll";
            this.lab_ProgressAll.Size = new System.Drawing.Size(29, 12);
            this.lab_ProgressAll.TabIndex = 18;
            this.lab_ProgressAll.Text = "進度";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(180)))), ((int)(((byte)(252)))));
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.label3);
            this.panel2.Location = new System.Drawing.Point(724, 603);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(130, 23);
            this.panel2.TabIndex = 78;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(46)))), ((int)(((byte)(79)))));
            this.label3.Location = new System.Drawing.Point(51, 5);
            this.label3.Margin = new System.Windows.Forms.Padding(0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(31, 12);
            this.label3.TabIndex = 72;
            this.label3.Text = "顯示";
            // 
            // btn_CreateAccount
            // 
            this.btn_CreateAccount.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.btn_CreateAccount.BackgroundImage = global::DoPatch.Properties.Resources.PATCH_A6_m1;
            this.btn_CreateAccount.BackgroundImage_Dark = global::DoPatch.Properties.Resources.PATCH_A6_d1;
            this.btn_CreateAccount.BackgroundImage_Light = global::DoPatch.Properties.Resources.PATCH_A6_L1;
            this.btn_CreateAccount.BackgroundImage_Normal = global::DoPatch.Properties.Resources.PATCH_A6_m1;
            this.btn_CreateAccount.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btn_CreateAccount.ClickAbled = true;
            this.btn_CreateAccount.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.btn_CreateAccount.FlatAppearance.BorderSize = 0;
            this.btn_CreateAccount.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btn_CreateAccount.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btn_CreateAccount.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_CreateAccount.Image = global::DoPatch.Properties.Resources.PATCH_A6_m3;
            this.btn_CreateAccount.Image_Dark = global::DoPatch.Properties.Resources.PATCH_A6_d3;
            this.btn_CreateAccount.Image_Light = global::DoPatch.Properties.Resources.PATCH_A6_L3;
            this.btn_CreateAccount.Image_Normal = global::DoPatch.Properties.Resources.PATCH_A6_m3;
            this.btn_CreateAccount.Location = new System.Drawing.Point(855, 433);
            this.btn_CreateAccount.Name = "btn_CreateAccount";
            this.btn_CreateAccount.NowState = DoPatch.CustomControl.ThreeColorButton.LightState.Normal;
            this.btn_CreateAccount.Size = new System.Drawing.Size(84, 89);
            this.btn_CreateAccount.TabIndex = 80;
            this.btn_CreateAccount.UseVisualStyleBackColor = false;
            this.btn_CreateAccount.Click += new System.EventHandler(this.btn_CreateAccount_Click);
            this.btn_CreateAccount.Paint += new System.Windows.Forms.PaintEventHandler(this.btn_Paint);
            // 
            // btn_CheckAll
            // 
            this.btn_CheckAll.BackColor = System.Drawing.Color.Transparent;
            this.btn_CheckAll.BackgroundImage = global::DoPatch.Properties.Resources.PATCH_A3_m1;
            this.btn_CheckAll.BackgroundImage_Dark = global::DoPatch.Properties.Resources.PATCH_A3_d1;
            this.btn_CheckAll.BackgroundImage_Light = global::DoPatch.Properties.Resources.PATCH_A3_L1;
            this.btn_CheckAll.BackgroundImage_Normal = global::DoPatch.Properties.Resources.PATCH_A3_m1;
            this.btn_CheckAll.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btn_CheckAll.ClickAbled = true;
            this.btn_CheckAll.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.btn_CheckAll.FlatAppearance.BorderSize = 0;
            this.btn_CheckAll.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btn_CheckAll.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btn_CheckAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_CheckAll.Image = global::DoPatch.Properties.Resources.PATCH_A3_m3;
            this.btn_CheckAll.Image_Dark = global::DoPatch.Properties.Resources.PATCH_A3_d3;
            this.btn_CheckAll.Image_Light = global::DoPatch.Properties.Resources.PATCH_A3_L3;
            this.btn_CheckAll.Image_Normal = global::DoPatch.Properties.Resources.PATCH_A3_m3;
            this.btn_CheckAll.Location = new System.Drawing.Point(855, 523);
            this.btn_CheckAll.Name = "btn_CheckAll";
            this.btn_CheckAll.NowState = DoPatch.CustomControl.ThreeColorButton.LightState.Normal;
            this.btn_CheckAll.Size = new System.Drawing.Size(84, 91);
            this.btn_CheckAll.TabIndex = 62;
            this.btn_CheckAll.UseVisualStyleBackColor = false;
            this.btn_CheckAll.Click += new System.EventHandler(this.btn_CheckAll_Click);
            this.btn_CheckAll.Paint += new System.Windows.Forms.PaintEventHandler(this.btn_Paint);
            // 
            // btn_StartGame
            // 
            this.btn_StartGame.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.btn_StartGame.BackgroundImage = global::DoPatch.Properties.Resources.PATCH_A5_m1;
            this.btn_StartGame.BackgroundImage_Dark = global::DoPatch.Properties.Resources.PATCH_A5_d1;
            this.btn_StartGame.BackgroundImage_Light = global::DoPatch.Properties.Resources.PATCH_A5_L1;
            this.btn_StartGame.BackgroundImage_Normal = global::DoPatch.Properties.Resources.PATCH_A5_m1;
            this.btn_StartGame.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btn_StartGame.ClickAbled = true;
            this.btn_StartGame.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.btn_StartGame.FlatAppearance.BorderSize = 0;
            this.btn_StartGame.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btn_StartGame.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btn_StartGame.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_StartGame.Image = global::DoPatch.Properties.Resources.PATCH_A5_m2;
            this.btn_StartGame.Image_Dark = global::DoPatch.Properties.Resources.PATCH_A5_d2;
            this.btn_StartGame.Image_Light = global::DoPatch.Properties.Resources.PATCH_A5_L2;
            this.btn_StartGame.Image_Normal = global::DoPatch.Properties.Resources.PATCH_A5_m2;
            this.btn_StartGame.Location = new System.Drawing.Point(726, 464);
            this.btn_StartGame.Name = "btn_StartGame";
            this.btn_StartGame.NowState = DoPatch.CustomControl.ThreeColorButton.LightState.Normal;
            this.btn_StartGame.Size = new System.Drawing.Size(130, 135);
            this.btn_StartGame.TabIndex = 61;
            this.btn_StartGame.UseVisualStyleBackColor = false;
            this.btn_StartGame.Click += new System.EventHandler(this.btn_StartGame_Click);
            this.btn_StartGame.Paint += new System.Windows.Forms.PaintEventHandler(this.btn_Paint);
            // 
            // cbBox_WindowsIdx
            // 
            this.cbBox_WindowsIdx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBox_WindowsIdx.Font = new System.Drawing.Font("新細明體", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.cbBox_WindowsIdx.FormattingEnabled = true;
            this.cbBox_WindowsIdx.Items.AddRange(new object[] {
            "全螢幕",
            "視窗化"});
            this.cbBox_WindowsIdx.Location = new System.Drawing.Point(724, 623);
            this.cbBox_WindowsIdx.MaxDropDownItems = 2;
            this.cbBox_WindowsIdx.Name = "cbBox_WindowsIdx";
            this.cbBox_WindowsIdx.Size = new System.Drawing.Size(130, 24);
            this.cbBox_WindowsIdx.TabIndex = 79;
            this.cbBox_WindowsIdx.SelectedIndexChanged += new System.EventHandler(this.cbBox_WindowsIdx_SelectedIndexChanged);
            // 
            // btn_License
            // 
            this.btn_License.BackColor = System.Drawing.Color.Transparent;
            this.btn_License.BackgroundImage_Dark = null;
            this.btn_License.BackgroundImage_Light = null;
            this.btn_License.BackgroundImage_Normal = null;
            this.btn_License.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btn_License.ClickAbled = true;
            this.btn_License.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.btn_License.FlatAppearance.BorderSize = 0;
            this.btn_License.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btn_License.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btn_License.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_License.Font = new System.Drawing.Font("新細明體", 16F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
            this.btn_License.ForeColor = System.Drawing.Color.Yellow;
            this.btn_License.Image_Dark = null;
            this.btn_License.Image_Light = null;
            this.btn_License.Image_Normal = null;
            this.btn_License.Location = new System.Drawing.Point(407, 618);
            this.btn_License.Name = "btn_License";
            this.btn_License.NowState = DoPatch.CustomControl.ThreeColorButton.LightState.None;
            this.btn_License.Size = new System.Drawing.Size(85, 28);
            this.btn_License.TabIndex = 68;
            this.btn_License.Text = "服務條款";
            this.btn_License.UseVisualStyleBackColor = false;
            this.btn_License.Click += new System.EventHandler(this.btn_License_Click);
            // 
            // btn_LicenseCheck
            // 
            this.btn_LicenseCheck.BackColor = System.Drawing.Color.Transparent;
            this.btn_LicenseCheck.BackgroundImage = global::DoPatch.Properties.Resources.PATCH_b1_;
            this.btn_LicenseCheck.BackgroundImage_Dark = null;
            this.btn_LicenseCheck.BackgroundImage_Light = null;
            this.btn_LicenseCheck.BackgroundImage_Normal = null;
            this.btn_LicenseCheck.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btn_LicenseCheck.ClickAbled = true;
            this.btn_LicenseCheck.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.btn_LicenseCheck.FlatAppearance.BorderSize = 0;
            this.btn_LicenseCheck.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btn_LicenseCheck.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btn_LicenseCheck.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_LicenseCheck.Image_Dark = null;
            this.btn_LicenseCheck.Image_Light = null;
            this.btn_LicenseCheck.Image_Normal = null;
            this.btn_LicenseCheck.Location = new System.Drawing.Point(251, 621);
            this.btn_LicenseCheck.Name = "btn_LicenseCheck";
            this.btn_LicenseCheck.NowState = DoPatch.CustomControl.ThreeColorButton.LightState.None;
            this.btn_LicenseCheck.Size = new System.Drawing.Size(20, 20);
            this.btn_LicenseCheck.TabIndex = 66;
            this.btn_LicenseCheck.UseVisualStyleBackColor = false;
            this.btn_LicenseCheck.Click += new System.EventHandler(this.btn_LicenseCheck_Click);
            // 
            // DPbar_DownloadAll
            // 
            this.DPbar_DownloadAll.BackColor = System.Drawing.Color.PaleGreen;
            this.DPbar_DownloadAll.ForeColor = System.Drawing.Color.DarkGreen;
            this.DPbar_DownloadAll.Location = new System.Drawing.Point(133, 605);
            this.DPbar_DownloadAll.Name = "DPbar_DownloadAll";
            this.DPbar_DownloadAll.Size = new System.Drawing.Size(437, 10);
            this.DPbar_DownloadAll.TabIndex = 60;
            // 
            // cbBox_LoginServer
            // 
            this.cbBox_LoginServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBox_LoginServer.Font = new System.Drawing.Font("新細明體", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.cbBox_LoginServer.FormattingEnabled = true;
            this.cbBox_LoginServer.Location = new System.Drawing.Point(582, 623);
            this.cbBox_LoginServer.Name = "cbBox_LoginServer";
            this.cbBox_LoginServer.Size = new System.Drawing.Size(140, 24);
            this.cbBox_LoginServer.TabIndex = 74;
            this.cbBox_LoginServer.SelectedIndexChanged += new System.EventHandler(this.cbBox_LoginServer_SelectedIndexChanged);
            // 
            // btn_Exit
            // 
            this.btn_Exit.BackColor = System.Drawing.Color.Transparent;
            this.btn_Exit.BackgroundImage = global::DoPatch.Properties.Resources.PATCH_b10;
            this.btn_Exit.BackgroundImage_Dark = global::DoPatch.Properties.Resources.PATCH_b10_b;
            this.btn_Exit.BackgroundImage_Light = global::DoPatch.Properties.Resources.PATCH_b10_L;
            this.btn_Exit.BackgroundImage_Normal = global::DoPatch.Properties.Resources.PATCH_b10;
            this.btn_Exit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btn_Exit.ClickAbled = true;
            this.btn_Exit.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.btn_Exit.FlatAppearance.BorderSize = 0;
            this.btn_Exit.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btn_Exit.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btn_Exit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_Exit.Image_Dark = null;
            this.btn_Exit.Image_Light = null;
            this.btn_Exit.Image_Normal = null;
            this.btn_Exit.Location = new System.Drawing.Point(949, 91);
            this.btn_Exit.Name = "btn_Exit";
            this.btn_Exit.NowState = DoPatch.CustomControl.ThreeColorButton.LightState.Normal;
            this.btn_Exit.Size = new System.Drawing.Size(44, 49);
            this.btn_Exit.TabIndex = 63;
            this.btn_Exit.UseVisualStyleBackColor = false;
            this.btn_Exit.Click += new System.EventHandler(this.btn_Exit_Click);
            this.btn_Exit.Paint += new System.Windows.Forms.PaintEventHandler(this.btn_Paint);
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(144)))), ((int)(((byte)(255)))), ((int)(((byte)(0)))));
            this.BackgroundImage = global::DoPatch.Properties.Resources._0001_1;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(1080, 720);
            this.Controls.Add(this.btn_CreateAccount);
            this.Controls.Add(this.btn_CheckAll);
            this.Controls.Add(this.btn_StartGame);
            this.Controls.Add(this.cbBox_WindowsIdx);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btn_License);
            this.Controls.Add(this.btn_LicenseCheck);
            this.Controls.Add(this.DPbar_DownloadAll);
            this.Controls.Add(this.cbBox_LoginServer);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lab_Version);
            this.Controls.Add(this.btn_Exit);
            this.Controls.Add(this.lab_DownloadStateHint_4);
            this.Controls.Add(this.lab_DownloadState_4);
            this.Controls.Add(this.lab_Progress_4);
            this.Controls.Add(this.bar_Download_4);
            this.Controls.Add(this.lab_TakeTime_4);
            this.Controls.Add(this.lab_Progress_3);
            this.Controls.Add(this.bar_Download_3);
            this.Controls.Add(this.lab_DownloadStateHint_3);
            this.Controls.Add(this.lab_DownloadState_3);
            this.Controls.Add(this.lab_TakeTime_3);
            this.Controls.Add(this.lab_DownloadStateHint_2);
            this.Controls.Add(this.lab_DownloadState_2);
            this.Controls.Add(this.lab_Progress_2);
            this.Controls.Add(this.bar_Download_2);
            this.Controls.Add(this.lab_TakeTime_2);
            this.Controls.Add(this.webBrowser_Main);
            this.Controls.Add(this.lab_DownloadStateAll);
            this.Controls.Add(this.lab_ProgressAll);
            this.Controls.Add(this.lab_TakeTimeAll);
            this.Controls.Add(this.lab_Progress_1);
            this.Controls.Add(this.bar_Download_1);
            this.Controls.Add(this.lab_DownloadStateHint_1);
            this.Controls.Add(this.lab_DownloadState_1);
            this.Controls.Add(this.lab_TakeTime_1);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(136)));
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Opacity = 0D;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MainForm";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.FromArgb(((int)(((byte)(144)))), ((int)(((byte)(255)))), ((int)(((byte)(0)))));
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_Closed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseUp);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label lab_TakeTime_1;
        private System.Windows.Forms.Label lab_DownloadState_1;
        private System.Windows.Forms.Label lab_DownloadStateHint_1;
        private System.Windows.Forms.ProgressBar bar_Download_1;
        private System.Windows.Forms.Label lab_Progress_1;
        private System.Windows.Forms.Label lab_TakeTimeAll;
        private System.Windows.Forms.Label lab_DownloadStateAll;
        private System.Windows.Forms.WebBrowser webBrowser_Main;
        private System.Windows.Forms.Label lab_Progress_2;
        private System.Windows.Forms.ProgressBar bar_Download_2;
        private System.Windows.Forms.Label lab_TakeTime_2;
        private System.Windows.Forms.Label lab_DownloadStateHint_2;
        private System.Windows.Forms.Label lab_DownloadState_2;
        private System.Windows.Forms.Label lab_DownloadStateHint_4;
        private System.Windows.Forms.Label lab_DownloadState_4;
        private System.Windows.Forms.Label lab_Progress_4;
        private System.Windows.Forms.ProgressBar bar_Download_4;
        private System.Windows.Forms.Label lab_TakeTime_4;
        private System.Windows.Forms.Label lab_Progress_3;
        private System.Windows.Forms.ProgressBar bar_Download_3;
        private System.Windows.Forms.Label lab_DownloadStateHint_3;
        private System.Windows.Forms.Label lab_DownloadState_3;
        private System.Windows.Forms.Label lab_TakeTime_3;
        private CustomControl.DoPatchProgressBar DPbar_DownloadAll;
        private CustomControl.ThreeColorButton btn_StartGame;
        private CustomControl.ThreeColorButton btn_CheckAll;
        private CustomControl.ThreeColorButton btn_Exit;
        private System.Windows.Forms.Label label1;
        private CustomControl.ThreeColorButton btn_LicenseCheck;
        private CustomControl.ThreeColorButton btn_License;
        private System.Windows.Forms.Label lab_Version;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel1;
        private CustomControl.DoPatchComboBox cbBox_LoginServer;
        private System.Windows.Forms.Label lab_ProgressAll;
        private CustomControl.DoPatchComboBox cbBox_WindowsIdx;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label3;
        private CustomControl.ThreeColorButton btn_CreateAccount;
    }
}
