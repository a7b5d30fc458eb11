using DRAVEVIO.Robotics.Paint.TPU.Controls;
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    partial class TpuSafetyOperatingModeView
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
            this.lblDescription = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.rbActiveMode = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuRadioButton();
            this.rbCommissioningMode = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuRadioButton();
            this.rbServiceMode = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuRadioButton();
            this.SuspendLayout();
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(0, 0);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(320, 20);
            this.lblDescription.TabIndex = 0;
            this.lblDescription.Text = "Change the Operating mode of the safety controller.";
            // 
            // rbActiveMode
            // 
            this.rbActiveMode.BackColor = System.Drawing.Color.White;
            this.rbActiveMode.Location = new System.Drawing.Point(13, 52);
            this.rbActiveMode.Name = "rbActiveMode";
            this.rbActiveMode.Size = new System.Drawing.Size(202, 20);
            this.rbActiveMode.TabIndex = 1;
            this.rbActiveMode.Text = "Safety Supervision Mode";
            this.rbActiveMode.Transparent = true;
            // 
            // rbCommissioningMode
            // 
            this.rbCommissioningMode.BackColor = System.Drawing.Color.White;
            this.rbCommissioningMode.Location = new System.Drawing.Point(13, 78);
            this.rbCommissioningMode.Name = "rbCommissioningMode";
            this.rbCommissioningMode.Size = new System.Drawing.Size(202, 20);
            this.rbCommissioningMode.TabIndex = 2;
            this.rbCommissioningMode.Text = "Commissioning Mode";
            this.rbCommissioningMode.Transparent = true;
            // 
            // rbServiceMode
            // 
            this.rbServiceMode.BackColor = System.Drawing.Color.White;
            this.rbServiceMode.Location = new System.Drawing.Point(13, 104);
            this.rbServiceMode.Name = "rbServiceMode";
            this.rbServiceMode.Size = new System.Drawing.Size(202, 20);
            this.rbServiceMode.TabIndex = 3;
            this.rbServiceMode.Text = "Service Mode";
            this.rbServiceMode.Transparent = true;
            // 
            // TpuSafetyOperatingModeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.rbServiceMode);
            this.Controls.Add(this.rbCommissioningMode);
            this.Controls.Add(this.rbActiveMode);
            this.Controls.Add(this.lblDescription);
            this.Name = "TpuSafetyOperatingModeView";
            this.Size = new System.Drawing.Size(320, 192);
            this.ResumeLayout(false);
        }

        #endregion

        private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel lblDescription;
        private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuRadioButton rbActiveMode;
        private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuRadioButton rbCommissioningMode;
        private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuRadioButton rbServiceMode;

        /// <summary>
        /// Gui thread delegate
        /// </summary>
        public delegate void GuiDelegate();

    }
}
