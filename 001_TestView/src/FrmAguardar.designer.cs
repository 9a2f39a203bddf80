using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TestView
{
    public sealed partial class FrmAguardar
    {
        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private IContainer components;

        private ProgressBar progressBar1;
        private Label label1;
        private Timer timer1;

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            progressBar1 = new ProgressBar();
            label1 = new Label();
            timer1 = new Timer(components);
            SuspendLayout();
            // 
            // progressBar1
            // 
            progressBar1.BackColor = Color.FromArgb(230, 255, 230);
            progressBar1.Dock = DockStyle.Bottom;
            progressBar1.ForeColor = Color.LightSkyBlue;
            progressBar1.Location = new Point(5, 75);
            progressBar1.Margin = new Padding(5);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new Size(320, 20);
            progressBar1.Style = ProgressBarStyle.Marquee;
            progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            label1.Dock = DockStyle.Top;
            label1.Font = new Font("Consolas", 15.75F, FontStyle.Bold);
            label1.Location = new Point(5, 5);
            label1.Name = "label1";
            label1.Size = new Size(320, 60);
            label1.TabIndex = 1;
            label1.Text = "test";
            label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // timer1
            // 
            timer1.Enabled = true;
            timer1.Tick += Timer1Tick;
            // 
            // FrmAguardar
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(255, 240, 180);
            ClientSize = new Size(330, 100);
            ControlBox = false;
            Controls.Add(label1);
            Controls.Add(progressBar1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Name = "FrmAguardar";
            Padding = new Padding(5);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
        }

        #endregion
    }
}
