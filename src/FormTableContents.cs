/*
 * A plain modal window with a single grid that shows whatever data source it is given, either
 * through Run or through the DataTable constructor.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Windows.Forms;

namespace ZvitClientInterface;

public class FormTableContents : Form
{
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.DataGridView dataGridView1;

    /// <summary>
    /// Binds the data, shows it modally, then disposes the form. Any exception, including one from
    /// binding, is reported in a message box instead of being thrown.
    /// </summary>
    public static void Run(object data)
    {
        try
        {
            using FormTableContents f = new FormTableContents();
            f.dataGridView1.DataSource = data;
            f.ShowDialog();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
    }

    public FormTableContents()
    {
        InitializeComponent();
    }


    public FormTableContents(System.Data.DataTable table)
    {
        InitializeComponent();

        dataGridView1.DataSource = table;
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.dataGridView1 = new System.Windows.Forms.DataGridView();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
        this.SuspendLayout();
        // 
        // dataGridView1
        // 
        this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.dataGridView1.Location = new System.Drawing.Point(12, 12);
        this.dataGridView1.Name = "dataGridView1";
        this.dataGridView1.Size = new System.Drawing.Size(1296, 484);
        this.dataGridView1.TabIndex = 0;
        // 
        // TableContentsForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(1320, 508);
        this.Controls.Add(this.dataGridView1);
        this.Name = "TableContentsForm";
        this.Text = "TableContentsForm";
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
        this.ResumeLayout(false);
    }
}
