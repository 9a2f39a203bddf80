using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TestView
{
    public partial class FrmPrincipal
    {
        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private IContainer components;

        private DataGridView dataGridView1;
        private Grafico grafico1;
        private PropertyGrid propertyGridCliente;
        private PropertyGrid propertyGridConcessionaria;
        private Button btnGerarPdf;
        private FolderBrowserDialog folderBrowserDialog1;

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
            dataGridView1 = new DataGridView();
            grafico1 = new Grafico();
            propertyGridCliente = new PropertyGrid();
            propertyGridConcessionaria = new PropertyGrid();
            btnGerarPdf = new Button();
            folderBrowserDialog1 = new FolderBrowserDialog();
            ((ISupportInitialize)dataGridView1).BeginInit();
            SuspendLayout();
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.Location = new Point(12, 12);
            dataGridView1.MultiSelect = false;
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.Size = new Size(560, 200);
            dataGridView1.TabIndex = 0;
            dataGridView1.SelectionChanged += DataGridView1SelectionChanged;
            // 
            // grafico1
            // 
            grafico1.HabilitaCoresLinha = true;
            grafico1.Location = new Point(12, 224);
            grafico1.Name = "grafico1";
            grafico1.Size = new Size(560, 400);
            grafico1.TabIndex = 1;
            // 
            // propertyGridCliente
            // 
            propertyGridCliente.HelpVisible = false;
            propertyGridCliente.Location = new Point(584, 12);
            propertyGridCliente.Name = "propertyGridCliente";
            propertyGridCliente.Size = new Size(300, 300);
            propertyGridCliente.TabIndex = 2;
            propertyGridCliente.ToolbarVisible = false;
            // 
            // propertyGridConcessionaria
            // 
            propertyGridConcessionaria.HelpVisible = false;
            propertyGridConcessionaria.Location = new Point(584, 324);
            propertyGridConcessionaria.Name = "propertyGridConcessionaria";
            propertyGridConcessionaria.Size = new Size(300, 250);
            propertyGridConcessionaria.TabIndex = 3;
            propertyGridConcessionaria.ToolbarVisible = false;
            // 
            // btnGerarPdf
            // 
            btnGerarPdf.Location = new Point(584, 590);
            btnGerarPdf.Name = "btnGerarPdf";
            btnGerarPdf.Size = new Size(300, 34);
            btnGerarPdf.TabIndex = 4;
            btnGerarPdf.Text = "Gerar PDF";
            btnGerarPdf.Click += BtnGerarPdfClick;
            // 
            // FrmPrincipal
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(896, 636);
            Controls.Add(dataGridView1);
            Controls.Add(grafico1);
            Controls.Add(propertyGridCliente);
            Controls.Add(propertyGridConcessionaria);
            Controls.Add(btnGerarPdf);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "FrmPrincipal";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "TestView";
            ((ISupportInitialize)dataGridView1).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
