using System;
using System.Drawing;
using System.Windows.Forms;

namespace Recar2.Controls
{
  partial class ParkingMonitoringAlgorithmSetup
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private Label _lblFramesWithPlateForEntry;
    private global::Recar2.UI.NumericUpDown _numFramesForEntry;
    private global::Recar2.UI.NumericUpDown _numFramesWithPlateForEntry;
    private global::Recar2.UI.NumericUpDown _numFramesWithoutPlateForExit;
    private global::Recar2.UI.NumericUpDown _numFramesForExit;
    private Label _lblFramesWithoutPlateForExit;
    private Label _lblFrames1;
    private Label _lblFrames2;
    private Label _lblGenerateEntrance;
    private Label _lblGenerateExit;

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
      this._lblFramesWithPlateForEntry = new System.Windows.Forms.Label();
      this._numFramesForEntry = new global::Recar2.UI.NumericUpDown();
      this._numFramesWithPlateForEntry = new global::Recar2.UI.NumericUpDown();
      this._numFramesWithoutPlateForExit = new global::Recar2.UI.NumericUpDown();
      this._numFramesForExit = new global::Recar2.UI.NumericUpDown();
      this._lblFramesWithoutPlateForExit = new System.Windows.Forms.Label();
      this._lblFrames1 = new System.Windows.Forms.Label();
      this._lblFrames2 = new System.Windows.Forms.Label();
      this._lblGenerateEntrance = new System.Windows.Forms.Label();
      this._lblGenerateExit = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this._numFramesForEntry)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._numFramesWithPlateForEntry)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._numFramesWithoutPlateForExit)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._numFramesForExit)).BeginInit();
      this.SuspendLayout();
      // 
      // _lblFramesWithPlateForEntry
      // 
      this._lblFramesWithPlateForEntry.AutoSize = true;
      this._lblFramesWithPlateForEntry.Location = new System.Drawing.Point(-1, 30);
      this._lblFramesWithPlateForEntry.Name = "_lblFramesWithPlateForEntry";
      this._lblFramesWithPlateForEntry.Size = new System.Drawing.Size(118, 13);
      this._lblFramesWithPlateForEntry.TabIndex = 0;
      this._lblFramesWithPlateForEntry.Text = "%PlateRecognizedOn%";
      // 
      // _numFramesForEntry
      // 
      this._numFramesForEntry.AltBackColor = global::System.Drawing.Color.Bisque;
      this._numFramesForEntry.DefaultValue = new Decimal(new int[] {
            1,
            0,
            0,
            0});
      this._numFramesForEntry.Location = new System.Drawing.Point(309, 28);
      this._numFramesForEntry.Minimum = new Decimal(new int[] {
            1,
            0,
            0,
            0});
      this._numFramesForEntry.Name = "_numFramesForEntry";
      this._numFramesForEntry.Size = new System.Drawing.Size(51, 20);
      this._numFramesForEntry.TabIndex = 1;
      this._numFramesForEntry.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this._numFramesForEntry.Value = new Decimal(new int[] {
            1,
            0,
            0,
            0});
      this._numFramesForEntry.ValueChanged += new System.EventHandler(this.OnFramesForEntryValueChanged);
      // 
      // _numFramesWithPlateForEntry
      // 
      this._numFramesWithPlateForEntry.AltBackColor = global::System.Drawing.Color.Bisque;
      this._numFramesWithPlateForEntry.DefaultValue = new Decimal(new int[] {
            1,
            0,
            0,
            0});
      this._numFramesWithPlateForEntry.Location = new System.Drawing.Point(175, 28);
      this._numFramesWithPlateForEntry.Minimum = new Decimal(new int[] {
            1,
            0,
            0,
            0});
      this._numFramesWithPlateForEntry.Name = "_numFramesWithPlateForEntry";
      this._numFramesWithPlateForEntry.Size = new System.Drawing.Size(51, 20);
      this._numFramesWithPlateForEntry.TabIndex = 3;
      this._numFramesWithPlateForEntry.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this._numFramesWithPlateForEntry.Value = new Decimal(new int[] {
            1,
            0,
            0,
            0});
      this._numFramesWithPlateForEntry.ValueChanged += new EventHandler(OnModified);
      // 
      // _numFramesWithoutPlateForExit
      // 
      this._numFramesWithoutPlateForExit.AltBackColor = global::System.Drawing.Color.Bisque;
      this._numFramesWithoutPlateForExit.DefaultValue = new Decimal(new int[] {
            1,
            0,
            0,
            0});
      this._numFramesWithoutPlateForExit.Location = new System.Drawing.Point(175, 83);
      this._numFramesWithoutPlateForExit.Minimum = new Decimal(new int[] {
            1,
            0,
            0,
            0});
      this._numFramesWithoutPlateForExit.Name = "_numFramesWithoutPlateForExit";
      this._numFramesWithoutPlateForExit.Size = new System.Drawing.Size(51, 20);
      this._numFramesWithoutPlateForExit.TabIndex = 7;
      this._numFramesWithoutPlateForExit.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this._numFramesWithoutPlateForExit.Value = new Decimal(new int[] {
            1,
            0,
            0,
            0});
      this._numFramesWithoutPlateForExit.ValueChanged += new EventHandler(OnModified);
      // 
      // _numFramesForExit
      // 
      this._numFramesForExit.AltBackColor = global::System.Drawing.Color.Bisque;
      this._numFramesForExit.DefaultValue = new Decimal(new int[] {
            1,
            0,
            0,
            0});
      this._numFramesForExit.Location = new System.Drawing.Point(309, 83);
      this._numFramesForExit.Minimum = new Decimal(new int[] {
            1,
            0,
            0,
            0});
      this._numFramesForExit.Name = "_numFramesForExit";
      this._numFramesForExit.Size = new System.Drawing.Size(51, 20);
      this._numFramesForExit.TabIndex = 5;
      this._numFramesForExit.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this._numFramesForExit.Value = new Decimal(new int[] {
            1,
            0,
            0,
            0});
      this._numFramesForExit.ValueChanged += new System.EventHandler(this.OnFramesForExitValueChanged);
      // 
      // _lblFramesWithoutPlateForExit
      // 
      this._lblFramesWithoutPlateForExit.AutoSize = true;
      this._lblFramesWithoutPlateForExit.Location = new System.Drawing.Point(-1, 85);
      this._lblFramesWithoutPlateForExit.Name = "_lblFramesWithoutPlateForExit";
      this._lblFramesWithoutPlateForExit.Size = new System.Drawing.Size(141, 13);
      this._lblFramesWithoutPlateForExit.TabIndex = 4;
      this._lblFramesWithoutPlateForExit.Text = "%PlateDontRecognizedOn%";
      // 
      // _lblFrames1
      // 
      this._lblFrames1.AutoSize = true;
      this._lblFrames1.Location = new System.Drawing.Point(230, 30);
      this._lblFrames1.Name = "_lblFrames1";
      this._lblFrames1.Size = new System.Drawing.Size(54, 13);
      this._lblFrames1.TabIndex = 4;
      this._lblFrames1.Text = "%frames%";
      // 
      // _lblFrames2
      // 
      this._lblFrames2.AutoSize = true;
      this._lblFrames2.Location = new System.Drawing.Point(230, 85);
      this._lblFrames2.Name = "_lblFrames2";
      this._lblFrames2.Size = new System.Drawing.Size(54, 13);
      this._lblFrames2.TabIndex = 8;
      this._lblFrames2.Text = "%frames%";
      // 
      // _lblGenerateEntrance
      // 
      this._lblGenerateEntrance.AutoSize = true;
      this._lblGenerateEntrance.Location = new System.Drawing.Point(-1, 7);
      this._lblGenerateEntrance.Name = "_lblGenerateEntrance";
      this._lblGenerateEntrance.Size = new System.Drawing.Size(110, 13);
      this._lblGenerateEntrance.TabIndex = 9;
      this._lblGenerateEntrance.Text = "%GenerateEntrance%";
      // 
      // _lblGenerateExit
      // 
      this._lblGenerateExit.AutoSize = true;
      this._lblGenerateExit.Location = new System.Drawing.Point(-1, 62);
      this._lblGenerateExit.Name = "_lblGenerateExit";
      this._lblGenerateExit.Size = new System.Drawing.Size(84, 13);
      this._lblGenerateExit.TabIndex = 10;
      this._lblGenerateExit.Text = "%GenerateExit%";
      // 
      // ParkingMonitoringAlgorithmSetup
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this._lblGenerateExit);
      this.Controls.Add(this._lblGenerateEntrance);
      this.Controls.Add(this._lblFrames1);
      this.Controls.Add(this._lblFrames2);
      this.Controls.Add(this._lblFramesWithPlateForEntry);
      this.Controls.Add(this._lblFramesWithoutPlateForExit);
      this.Controls.Add(this._numFramesForEntry);
      this.Controls.Add(this._numFramesForExit);
      this.Controls.Add(this._numFramesWithPlateForEntry);
      this.Controls.Add(this._numFramesWithoutPlateForExit);
      this.Name = "ParkingMonitoringAlgorithmSetup";
      this.Size = new System.Drawing.Size(369, 118);
      ((System.ComponentModel.ISupportInitialize)(this._numFramesForEntry)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._numFramesWithPlateForEntry)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._numFramesWithoutPlateForExit)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._numFramesForExit)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
