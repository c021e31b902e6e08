using System.ComponentModel;
using System.Windows.Forms;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views.Controls
{
    partial class JetResourceEditorDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private GroupBox groupBox1;
        private PictureBox previewPictureBox;
        private RadioButton localResourceRadioButton;
        private Button importLocalResourceButton;
        private Button clearLocalResourceButton;
        private RadioButton projectResourceRibbonButton;
        private ComboBox projectResourceComboBox;
        private ListBox projectResourceListBox;
        private Button okButton;
        private Button cancelButton;
        private Button projectResourceImportButton;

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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.projectResourceImportButton = new System.Windows.Forms.Button();
            this.projectResourceListBox = new System.Windows.Forms.ListBox();
            this.projectResourceComboBox = new System.Windows.Forms.ComboBox();
            this.clearLocalResourceButton = new System.Windows.Forms.Button();
            this.importLocalResourceButton = new System.Windows.Forms.Button();
            this.projectResourceRibbonButton = new System.Windows.Forms.RadioButton();
            this.localResourceRadioButton = new System.Windows.Forms.RadioButton();
            this.previewPictureBox = new System.Windows.Forms.PictureBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.previewPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.Controls.Add(this.projectResourceImportButton);
            this.groupBox1.Controls.Add(this.projectResourceListBox);
            this.groupBox1.Controls.Add(this.projectResourceComboBox);
            this.groupBox1.Controls.Add(this.clearLocalResourceButton);
            this.groupBox1.Controls.Add(this.importLocalResourceButton);
            this.groupBox1.Controls.Add(this.projectResourceRibbonButton);
            this.groupBox1.Controls.Add(this.localResourceRadioButton);
            this.groupBox1.Location = new System.Drawing.Point(11, 9);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox1.Size = new System.Drawing.Size(424, 677);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Resource context";
            // 
            // projectResourceImportButton
            // 
            this.projectResourceImportButton.Enabled = false;
            this.projectResourceImportButton.Location = new System.Drawing.Point(19, 604);
            this.projectResourceImportButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.projectResourceImportButton.Name = "projectResourceImportButton";
            this.projectResourceImportButton.Size = new System.Drawing.Size(165, 52);
            this.projectResourceImportButton.TabIndex = 6;
            this.projectResourceImportButton.Text = "Import...";
            this.projectResourceImportButton.UseVisualStyleBackColor = true;
            this.projectResourceImportButton.Click += new System.EventHandler(this.projectResourceImportButton_Click);
            // 
            // projectResourceListBox
            // 
            this.projectResourceListBox.Enabled = false;
            this.projectResourceListBox.FormattingEnabled = true;
            this.projectResourceListBox.ItemHeight = 25;
            this.projectResourceListBox.Location = new System.Drawing.Point(19, 337);
            this.projectResourceListBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.projectResourceListBox.Name = "projectResourceListBox";
            this.projectResourceListBox.Size = new System.Drawing.Size(354, 254);
            this.projectResourceListBox.TabIndex = 5;
            this.projectResourceListBox.SelectedIndexChanged += new System.EventHandler(this.projectResourceListBox_SelectedIndexChanged);
            // 
            // projectResourceComboBox
            // 
            this.projectResourceComboBox.Enabled = false;
            this.projectResourceComboBox.FormattingEnabled = true;
            this.projectResourceComboBox.Location = new System.Drawing.Point(19, 282);
            this.projectResourceComboBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.projectResourceComboBox.Name = "projectResourceComboBox";
            this.projectResourceComboBox.Size = new System.Drawing.Size(354, 33);
            this.projectResourceComboBox.TabIndex = 4;
            this.projectResourceComboBox.SelectedIndexChanged += new System.EventHandler(this.projectResourceComboBox_SelectionChangeCommitted);
            // 
            // clearLocalResourceButton
            // 
            this.clearLocalResourceButton.Enabled = false;
            this.clearLocalResourceButton.Location = new System.Drawing.Point(208, 93);
            this.clearLocalResourceButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.clearLocalResourceButton.Name = "clearLocalResourceButton";
            this.clearLocalResourceButton.Size = new System.Drawing.Size(165, 52);
            this.clearLocalResourceButton.TabIndex = 3;
            this.clearLocalResourceButton.Text = "Clear";
            this.clearLocalResourceButton.UseVisualStyleBackColor = true;
            this.clearLocalResourceButton.Click += new System.EventHandler(this.clearLocalResourceButton_Click);
            // 
            // importLocalResourceButton
            // 
            this.importLocalResourceButton.Enabled = false;
            this.importLocalResourceButton.Location = new System.Drawing.Point(19, 93);
            this.importLocalResourceButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.importLocalResourceButton.Name = "importLocalResourceButton";
            this.importLocalResourceButton.Size = new System.Drawing.Size(165, 52);
            this.importLocalResourceButton.TabIndex = 2;
            this.importLocalResourceButton.Text = "Import...";
            this.importLocalResourceButton.UseVisualStyleBackColor = true;
            this.importLocalResourceButton.Click += new System.EventHandler(this.importLocalResourceButton_Click);
            // 
            // projectResourceRibbonButton
            // 
            this.projectResourceRibbonButton.Location = new System.Drawing.Point(19, 238);
            this.projectResourceRibbonButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.projectResourceRibbonButton.Name = "projectResourceRibbonButton";
            this.projectResourceRibbonButton.Size = new System.Drawing.Size(354, 30);
            this.projectResourceRibbonButton.TabIndex = 1;
            this.projectResourceRibbonButton.TabStop = true;
            this.projectResourceRibbonButton.Text = "Project resource file:";
            this.projectResourceRibbonButton.UseVisualStyleBackColor = true;
            this.projectResourceRibbonButton.CheckedChanged += new System.EventHandler(this.projectResourceRibbonButton_CheckedChanged);
            // 
            // localResourceRadioButton
            // 
            this.localResourceRadioButton.Location = new System.Drawing.Point(19, 41);
            this.localResourceRadioButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.localResourceRadioButton.Name = "localResourceRadioButton";
            this.localResourceRadioButton.Size = new System.Drawing.Size(354, 30);
            this.localResourceRadioButton.TabIndex = 0;
            this.localResourceRadioButton.TabStop = true;
            this.localResourceRadioButton.Text = "Local resource:";
            this.localResourceRadioButton.UseVisualStyleBackColor = true;
            this.localResourceRadioButton.CheckedChanged += new System.EventHandler(this.localResourceRadioButton_CheckedChanged);
            // 
            // previewPictureBox
            // 
            this.previewPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.previewPictureBox.BackColor = System.Drawing.SystemColors.ControlDark;
            this.previewPictureBox.Location = new System.Drawing.Point(440, 23);
            this.previewPictureBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.previewPictureBox.Name = "previewPictureBox";
            this.previewPictureBox.Size = new System.Drawing.Size(564, 664);
            this.previewPictureBox.TabIndex = 1;
            this.previewPictureBox.TabStop = false;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(859, 718);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(158, 53);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(655, 718);
            this.okButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(158, 53);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // JetResourceEditorDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1046, 788);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.previewPictureBox);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "JetResourceEditorDialog";
            this.Text = "Resource editor";
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.previewPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
