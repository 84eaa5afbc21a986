using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Toolbars.Commands.FindDuplicateMacros
{
    partial class DuplicateMacroUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuplicateMacroUserControl));
            this.textBoxScript = new System.Windows.Forms.TextBox();
            this.labelScript = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxMenu = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxTooltip = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxHelp = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxButton = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.checkBoxKeep = new System.Windows.Forms.CheckBox();
            this.buttonDefault = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxScript
            // 
            resources.ApplyResources(this.textBoxScript, "textBoxScript");
            this.textBoxScript.Name = "textBoxScript";
            this.textBoxScript.ReadOnly = true;
            // 
            // labelScript
            // 
            resources.ApplyResources(this.labelScript, "labelScript");
            this.labelScript.Name = "labelScript";
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.AutoEllipsis = true;
            this.labelName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelName.Name = "labelName";
            // 
            // textBoxMenu
            // 
            resources.ApplyResources(this.textBoxMenu, "textBoxMenu");
            this.textBoxMenu.Name = "textBoxMenu";
            this.textBoxMenu.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxTooltip
            // 
            resources.ApplyResources(this.textBoxTooltip, "textBoxTooltip");
            this.textBoxTooltip.Name = "textBoxTooltip";
            this.textBoxTooltip.ReadOnly = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBoxHelp
            // 
            resources.ApplyResources(this.textBoxHelp, "textBoxHelp");
            this.textBoxHelp.Name = "textBoxHelp";
            this.textBoxHelp.ReadOnly = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBoxButton
            // 
            resources.ApplyResources(this.textBoxButton, "textBoxButton");
            this.textBoxButton.Name = "textBoxButton";
            this.textBoxButton.ReadOnly = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel1.Controls.Add(this.checkBoxKeep);
            this.panel1.Controls.Add(this.pictureBox);
            this.panel1.Controls.Add(this.labelName);
            this.panel1.Name = "panel1";
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // checkBoxKeep
            // 
            resources.ApplyResources(this.checkBoxKeep, "checkBoxKeep");
            this.checkBoxKeep.Name = "checkBoxKeep";
            this.checkBoxKeep.UseVisualStyleBackColor = true;
            this.checkBoxKeep.CheckedChanged += new System.EventHandler(this.checkBoxKeep_CheckedChanged);
            // 
            // buttonDefault
            // 
            resources.ApplyResources(this.buttonDefault, "buttonDefault");
            this.buttonDefault.Name = "buttonDefault";
            this.buttonDefault.UseVisualStyleBackColor = true;
            this.buttonDefault.Click += new System.EventHandler(this.buttonDefault_Click);
            // 
            // DuplicateMacroUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.buttonDefault);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBoxButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBoxHelp);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxTooltip);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxMenu);
            this.Controls.Add(this.labelScript);
            this.Controls.Add(this.textBoxScript);
            this.Name = "DuplicateMacroUserControl";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private TextBox textBoxScript;
        private Label labelScript;
        private Label labelName;
        private TextBox textBoxMenu;
        private Label label1;
        private Label label2;
        private TextBox textBoxTooltip;
        private Label label3;
        private TextBox textBoxHelp;
        private Label label4;
        private TextBox textBoxButton;
        private Panel panel1;
        private PictureBox pictureBox;
        private CheckBox checkBoxKeep;
        private Button buttonDefault;
    }
}
