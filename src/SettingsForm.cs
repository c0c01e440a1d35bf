/*
 * Builds a fixed-layout settings dialog for call-voice playback in code, fills it from the current
 * user's registry key when it opens, and writes the values back when Save is clicked. The
 * constructor creates every control and adds it to the group box and the form before it calls
 * LoadSettings, so the fields that LoadSettings assigns already exist. Both delays appear in
 * seconds with one decimal but are stored as whole tenths: LoadSettings divides by 10 and
 * SaveSettings multiplies by 10. The other values are stored as the integers shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Data;
using MySql.Data.MySqlClient;
using NAudio.Wave;
using System.Net.Http;
using Microsoft.Win32;
using NAudio.Wave.Compression;

namespace Evsalin
{
    public class SettingsForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.NumericUpDown numStartDelay;
        private System.Windows.Forms.NumericUpDown numVolumeAdjustment;
        private System.Windows.Forms.NumericUpDown numRepeatCount;
        private System.Windows.Forms.NumericUpDown numRepeatDelay;
        private System.Windows.Forms.ComboBox cboEngine;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox chkTopMost;
        /// <summary>
        /// Path relative to HKEY_CURRENT_USER, shared by LoadSettings and SaveSettings, so each
        /// Windows user has separate settings.
        /// </summary>
        private const string RegistryKey = @"SOFTWARE\Evsalin"; // 레지스트리 키
        private System.ComponentModel.IContainer components;

        public SettingsForm(System.Windows.Forms.Form parent)
        {
            this.Text = "설정";
            this.Size = new System.Drawing.Size(420, 420);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Font = new System.Drawing.Font("Arial", 14);
            this.BackColor = System.Drawing.Color.White;
            this.MaximizeBox = false;
            // Reading parent.TopMost requires a non-null parent. The chkTopMost checkbox below is
            // only loaded and saved and never changes this form's own TopMost.
            this.TopMost = parent.TopMost; // 부모 폼의 항상 위에 표시 상태 상속

            // 그룹 컨트롤: 호출음성 설정
            System.Windows.Forms.GroupBox groupBoxCallSetting = new System.Windows.Forms.GroupBox();
            groupBoxCallSetting.Text = "호출음성 설정";
            groupBoxCallSetting.Location = new System.Drawing.Point(20, 20);
            groupBoxCallSetting.Size = new System.Drawing.Size(370, 270);
            groupBoxCallSetting.Font = new System.Drawing.Font("Arial", 14, FontStyle.Bold);

            // 호출음성 시작 딜레이 (0~5초, 단위: 0.1초)
            System.Windows.Forms.Label lblStartDelay = new System.Windows.Forms.Label();
            lblStartDelay.Text = "호출음성 시작 딜레이 (초):";
            lblStartDelay.Location = new System.Drawing.Point(10, 30);
            lblStartDelay.AutoSize = true;
            numStartDelay = new System.Windows.Forms.NumericUpDown();
            numStartDelay.Minimum = 0;
            numStartDelay.Maximum = 5;
            numStartDelay.DecimalPlaces = 1;
            numStartDelay.Increment = 0.1M;
            numStartDelay.Location = new System.Drawing.Point(250, 30);
            numStartDelay.Width = 100;
            // This starting value shows only when the registry key is absent; otherwise
            // LoadSettings overwrites it.
            numStartDelay.Value = 0.0M;

            // 다른 소리 낮춤 (볼륨, 0~100)
            System.Windows.Forms.Label lblVolumeAdjustment = new System.Windows.Forms.Label();
            lblVolumeAdjustment.Text = "다른 소리 낮춤 (0~100):";
            lblVolumeAdjustment.Location = new System.Drawing.Point(10, 70);
            lblVolumeAdjustment.AutoSize = true;
            numVolumeAdjustment = new System.Windows.Forms.NumericUpDown();
            numVolumeAdjustment.Minimum = 0;
            numVolumeAdjustment.Maximum = 100;
            numVolumeAdjustment.Location = new System.Drawing.Point(250, 70);
            numVolumeAdjustment.Width = 100;

            // 호출음성 반복 횟수 (1~5)
            System.Windows.Forms.Label lblRepeatCount = new System.Windows.Forms.Label();
            lblRepeatCount.Text = "호출음성 반복 횟수 (회):";
            lblRepeatCount.Location = new System.Drawing.Point(10, 110);
            lblRepeatCount.AutoSize = true;
            numRepeatCount = new System.Windows.Forms.NumericUpDown();
            // Raising Minimum to 1 also lifts the control's default value from 0 to 1, and that is
            // what shows when no registry key exists.
            numRepeatCount.Minimum = 1;
            numRepeatCount.Maximum = 5;
            numRepeatCount.Location = new System.Drawing.Point(250, 110);
            numRepeatCount.Width = 100;

            // 호출음성 반복 딜레이 (0~50, 단위: 0.1초)
            System.Windows.Forms.Label lblRepeatDelay = new System.Windows.Forms.Label();
            lblRepeatDelay.Text = "호출음성 반복 딜레이 (초):";
            lblRepeatDelay.Location = new System.Drawing.Point(10, 150);
            lblRepeatDelay.AutoSize = true;
            numRepeatDelay = new System.Windows.Forms.NumericUpDown();
            numRepeatDelay.Minimum = 0;
            // The value is in seconds, and SaveSettings stores it as tenths, so the maximum of 50
            // is saved as 500.
            numRepeatDelay.Maximum = 50;
            numRepeatDelay.DecimalPlaces = 1;
            numRepeatDelay.Increment = 0.1M;
            numRepeatDelay.Location = new System.Drawing.Point(250, 150);
            numRepeatDelay.Width = 100;

            // 사운드 엔진 선택
            System.Windows.Forms.Label lblEngine = new System.Windows.Forms.Label();
            lblEngine.Text = "사운드 엔진:";
            lblEngine.Location = new System.Drawing.Point(10, 190);
            lblEngine.AutoSize = true;
            cboEngine = new System.Windows.Forms.ComboBox();
            cboEngine.Location = new System.Drawing.Point(180, 190);
            cboEngine.Width = 170;
            // DropDownList limits the choice to the two listed items, so SelectedIndex is 0 for
            // Windows TTS, 1 for MP3, or -1 while nothing is selected, as when no registry key
            // exists.
            cboEngine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cboEngine.Items.AddRange(new object[] { "Windows TTS", "MP3" });

            // 항상 위에 표시 옵션 체크박스
            chkTopMost = new System.Windows.Forms.CheckBox();
            chkTopMost.Text = "항상 위에 표시";
            chkTopMost.Location = new System.Drawing.Point(15, 230);
            chkTopMost.AutoSize = true;

            groupBoxCallSetting.Controls.Add(lblStartDelay);
            groupBoxCallSetting.Controls.Add(numStartDelay);
            groupBoxCallSetting.Controls.Add(lblVolumeAdjustment);
            groupBoxCallSetting.Controls.Add(numVolumeAdjustment);
            groupBoxCallSetting.Controls.Add(lblRepeatCount);
            groupBoxCallSetting.Controls.Add(numRepeatCount);
            groupBoxCallSetting.Controls.Add(lblRepeatDelay);
            groupBoxCallSetting.Controls.Add(numRepeatDelay);
            groupBoxCallSetting.Controls.Add(lblEngine);
            groupBoxCallSetting.Controls.Add(cboEngine);
            groupBoxCallSetting.Controls.Add(chkTopMost);

            // 버튼: 저장 및 취소
            btnSave = new System.Windows.Forms.Button();
            btnSave.Text = "저장";
            btnSave.Location = new System.Drawing.Point(100, 320);
            btnSave.Width = 100;
            btnSave.Height = 40;
            btnSave.BackColor = Color.FromArgb(0, 120, 215);
            btnSave.ForeColor = Color.White;
            btnSave.FlatStyle = FlatStyle.Flat;
            btnSave.Click += BtnSave_Click;

            btnCancel = new System.Windows.Forms.Button();
            btnCancel.Text = "취소";
            btnCancel.Location = new System.Drawing.Point(220, 320);
            btnCancel.Width = 100;
            btnCancel.Height = 40;
            btnCancel.BackColor = Color.Gray;
            btnCancel.ForeColor = Color.White;
            btnCancel.FlatStyle = FlatStyle.Flat;
            // Cancel only closes, so any edits made since LoadSettings ran are discarded without
            // being written.
            btnCancel.Click += (s, e) => this.Close();

            this.Controls.Add(groupBoxCallSetting);
            this.Controls.Add(btnSave);
            this.Controls.Add(btnCancel);

            // 설정 불러오기
            LoadSettings();
        }

        private void LoadSettings()
        {
            // OpenSubKey opens the key read-only and returns null if it has never been created;
            // the controls then keep their constructor values.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKey))
            {
                if (key != null)
                {
                    // Each GetValue default applies only to that missing value. StartDelay is in
                    // tenths, so a stored 15 becomes 1.5 seconds and the default 10 becomes 1.0. A
                    // stored value outside the control's Minimum..Maximum makes the Value setter
                    // throw ArgumentOutOfRangeException.
                    numStartDelay.Value = Convert.ToDecimal(key.GetValue("StartDelay", 10)) / 10;
                    numVolumeAdjustment.Value = Convert.ToDecimal(key.GetValue("VolumeAdjustment", 20));
                    numRepeatCount.Value = Convert.ToDecimal(key.GetValue("RepeatCount", 1));
                    numRepeatDelay.Value = Convert.ToDecimal(key.GetValue("RepeatDelay", 1)) / 10;
                    // The stored index must be -1, 0 or 1 for the two-item list; any other value
                    // makes the SelectedIndex setter throw.
                    cboEngine.SelectedIndex = Convert.ToInt32(key.GetValue("Engine", 0));
                    // TopMost is saved as 1 or 0, and Convert.ToBoolean treats any nonzero integer
                    // as true.
                    chkTopMost.Checked = Convert.ToBoolean(key.GetValue("TopMost", false));
                }
            }
        }

        private void SaveSettings()
        {
            // CreateSubKey opens the key for writing and creates it first if it does not exist.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKey))
            {
                if (key != null)
                {
                    // The decimal-to-int cast truncates, but with one decimal place the product is
                    // always a whole number, so 1.5 seconds is stored as exactly 15.
                    key.SetValue("StartDelay", (int)(numStartDelay.Value * 10));
                    key.SetValue("VolumeAdjustment", (int)numVolumeAdjustment.Value);
                    key.SetValue("RepeatCount", (int)numRepeatCount.Value);
                    key.SetValue("RepeatDelay", (int)(numRepeatDelay.Value * 10));
                    // If no engine was selected, -1 is written.
                    key.SetValue("Engine", cboEngine.SelectedIndex);
                    // Passing an int makes SetValue write a DWORD, which LoadSettings reads back
                    // through Convert.ToBoolean.
                    key.SetValue("TopMost", chkTopMost.Checked ? 1 : 0);
                }
            }
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            // 레지스트리에 설정 저장
            SaveSettings();

            // Settings are written before this notice and before Close, so an exception from
            // SaveSettings leaves the form open.
            MessageBoxEx.Show(this, "설정이 저장되었습니다.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Information);
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // components is assigned only in InitializeComponent. When it is null, only the base
            // Dispose runs, which also disposes the controls added to Controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "SettingsForm";
        }
    }
}
