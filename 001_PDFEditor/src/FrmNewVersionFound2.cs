/*
 * Shows an update prompt with release notes in a read-only box. "Update now" closes the form with
 * DialogResult.Yes, and "Postpone" closes it with DialogResult.No. The constructor fills in the
 * texts and paints gradient backgrounds onto both buttons, then tries to bring the process's main
 * window forward. Loading repeats that attempt and briefly makes this form topmost so it surfaces
 * above other windows. ReminderDays lets the caller read back the reminder value after the dialog
 * closes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PDFEditor.Properties;

namespace PDFEditor
{
    public class FrmNewVersionFound2 : Form
    {
        const string MESSAGE_UPDATE_FOUND = "Your {0} software is out of date. Please update to the last version. No restart required.";
        const string CAPTION_OK = "Update now";
        const string CAPTION_POSTPONE = "Postpone";
        string _url;
        int _reminderDays;
        private IContainer components;
        private Button btnOk;
        private Label lblMessage;
        private TextBox txtNotes;
        private Panel panel1;
        private Panel panel2;
        private Button btnPostpone;

        public FrmNewVersionFound2(string url, string newVersion, string notes, int defalutReminderDays)
        {
            _reminderDays = defalutReminderDays;
            _url = url;
            InitializeComponent();
            ControlBox = false;
            lblMessage.Text = string.Format(MESSAGE_UPDATE_FOUND, "LorreTor");
            txtNotes.Text = notes;
            btnOk.Text = CAPTION_OK;
            btnPostpone.Text = CAPTION_POSTPONE;
            // Both gradients run top to bottom: green for the update button, light grey for
            // postpone.
            SetButtonGradient(btnOk, Color.FromArgb(63, 158, 68), Color.FromArgb(7, 96, 12));
            SetButtonGradient(btnPostpone, Color.FromArgb(242, 242, 242), Color.FromArgb(211, 205, 211));
            Activate();
            ActivateMe();
        }

        /// <summary>
        /// Renders a vertical gradient into a bitmap the size of the button's client area. The
        /// brush spans from y 0 in gradientStart to the button's full height in gradientStop.
        /// </summary>
        private void SetButtonGradient(Button button, Color gradientStart, Color gradientStop)
        {
            using (Image backgroundImage = new Bitmap(button.ClientSize.Width, button.ClientSize.Height))
            {
                using (Graphics graphics = Graphics.FromImage(backgroundImage))
                {
                    using (Brush brush = new LinearGradientBrush(PointF.Empty, new PointF(0, button.Height),
                        gradientStart, gradientStop))
                        graphics.FillRectangle(brush, new RectangleF(PointF.Empty, button.Size));
                    // A clone is assigned because the original bitmap is disposed when its using
                    // block ends.
                    button.BackgroundImage = (Image)backgroundImage.Clone();
                }
            }
        }

        private static class User32
        {
            /// <summary>
            /// In Win32, ShowWindow command 3 maximizes the window. A zero handle is what
            /// MainWindowHandle returns when the process has no main window.
            /// </summary>
            internal const int SW_MAXIMIZE = 3;
            internal static readonly IntPtr InvalidHandleValue = new IntPtr(0);

            [DllImport("User32.dll")]
            internal static extern IntPtr SetForegroundWindow(IntPtr hWnd);

            [DllImport("user32.dll")]
            internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        }

        /// <summary>
        /// Acts on the process's main window, which need not be this dialog. When that handle is
        /// zero nothing happens; otherwise the window is brought to the foreground and maximized.
        /// </summary>
        public static void ActivateMe()
        {
            var currentProcess = Process.GetCurrentProcess();
            var windowHandle = currentProcess.MainWindowHandle;
            if (windowHandle != User32.InvalidHandleValue)
            {
                User32.SetForegroundWindow(windowHandle);
                User32.ShowWindow(windowHandle, User32.SW_MAXIMIZE);
            }
        }


        /// <summary>
        /// Returns the constructor's defalutReminderDays unchanged, since nothing in this class
        /// modifies it.
        /// </summary>
        public int ReminderDays { get { return _reminderDays; } }

        private void UpdateFound_FormClosing(object sender, FormClosingEventArgs e)
        {
            
        }

        /// <summary>
        /// A failure in ActivateMe is only logged, so loading continues. TopMost is raised,
        /// DoEvents lets the window process that change, and then TopMost is cleared so the dialog
        /// does not stay above other applications.
        /// </summary>
        private void FrmNewVersionFound_Load(object sender, EventArgs e)
        {
            try
            {
                ActivateMe();
            }
            catch(Exception ex)
            {
                ErrorLogger.Instance.LogException(ex);
            }
            TopMost = true;
            Focus();
            BringToFront();
            Activate();
            Application.DoEvents();
            TopMost = false;
        }

        /// <summary>
        /// Draws a fixed silver separator at y 267. It sits between the notes box bottom (66 + 189
        /// = 255) and the buttons at y 280, and it does not move if the layout changes.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint (e);
            using (Pen myPen = new Pen(Color.Silver))
                e.Graphics.DrawLine(myPen, 2, 267, 422, 267);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            btnOk = new Button();
            lblMessage = new Label();
            txtNotes = new TextBox();
            panel1 = new Panel();
            panel2 = new Panel();
            btnPostpone = new Button();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // btnOk
            // 
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOk.BackColor = Color.FromArgb(16, 114, 22);
            btnOk.DialogResult = DialogResult.Yes;
            btnOk.FlatAppearance.BorderColor = Color.FromArgb(20, 117, 27);
            btnOk.FlatAppearance.MouseDownBackColor = Color.FromArgb(7, 96, 12);
            btnOk.FlatAppearance.MouseOverBackColor = Color.FromArgb(7, 96, 12);
            btnOk.FlatStyle = FlatStyle.Flat;
            btnOk.ForeColor = Color.White;
            btnOk.Location = new Point(326, 280);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(88, 24);
            btnOk.TabIndex = 4;
            btnOk.Text = "#";
            btnOk.UseVisualStyleBackColor = false;
            // 
            // lblMessage
            // 
            lblMessage.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblMessage.Location = new Point(90, 9);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new Size(324, 43);
            lblMessage.TabIndex = 6;
            lblMessage.Text = "#";
            // 
            // txtNotes
            // 
            txtNotes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtNotes.BorderStyle = BorderStyle.None;
            txtNotes.Location = new Point(12, 66);
            txtNotes.Multiline = true;
            txtNotes.Name = "txtNotes";
            txtNotes.ReadOnly = true;
            txtNotes.Size = new Size(402, 189);
            txtNotes.TabIndex = 100;
            // 
            // panel1
            // 
            panel1.BackColor = Color.Transparent;
            panel1.BackgroundImage = Resources.header;
            panel1.BackgroundImageLayout = ImageLayout.None;
            panel1.Controls.Add(panel2);
            panel1.Controls.Add(lblMessage);
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(426, 58);
            panel1.TabIndex = 102;
            // 
            // panel2
            // 
            panel2.BackColor = Color.Transparent;
            panel2.BackgroundImage = Resources.info_icon;
            panel2.BackgroundImageLayout = ImageLayout.Center;
            panel2.Location = new Point(14, 7);
            panel2.Name = "panel2";
            panel2.Size = new Size(49, 45);
            panel2.TabIndex = 103;
            // 
            // btnPostpone
            // 
            btnPostpone.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnPostpone.DialogResult = DialogResult.No;
            btnPostpone.FlatAppearance.BorderColor = Color.FromArgb(113, 113, 113);
            btnPostpone.FlatAppearance.MouseDownBackColor = Color.FromArgb(113, 113, 113);
            btnPostpone.FlatAppearance.MouseOverBackColor = Color.FromArgb(113, 113, 113);
            btnPostpone.FlatStyle = FlatStyle.Flat;
            btnPostpone.Location = new Point(11, 280);
            btnPostpone.Name = "btnPostpone";
            btnPostpone.Size = new Size(75, 24);
            btnPostpone.TabIndex = 103;
            btnPostpone.Text = "#";
            btnPostpone.UseVisualStyleBackColor = true;
            // 
            // FrmNewVersionFound2
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(426, 316);
            Controls.Add(btnPostpone);
            Controls.Add(panel1);
            Controls.Add(txtNotes);
            Controls.Add(btnOk);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmNewVersionFound2";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Software update";
            FormClosing += new FormClosingEventHandler(UpdateFound_FormClosing);
            Load += new EventHandler(FrmNewVersionFound_Load);
            panel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
