/*
 * Lets a user pick or type one parameter name and one value for it, and reports every edit. The
 * constructor fills two combo boxes from the OpenVinoParameter and OpenVinoValue enums through
 * binding lists of Item wrappers. Value reads or writes both boxes as one key/value pair of
 * strings. All four selection and text handlers raise Modified, so a host can track unsaved
 * changes without reading the boxes itself.
 */
namespace Recar2.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;

    public class SetupOpenVinoParameter : UserControl
    {
        /// <summary>
        /// Holds one wrapped item per enum member, in the order Enum.GetValues returns. These lists
        /// serve as the combo box data sources and as the lookup table for the Value setter.
        /// </summary>
        private readonly BindingList<Item<OpenVinoParameter>> _parameters;
        private readonly BindingList<Item<OpenVinoValue>> _values;

        public event EventHandler Modified;

        private void OnModified() => Modified?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// The getter reads the boxes' Text, so a typed name or value that matches no enum member
        /// is returned exactly as typed.
        /// </summary>
        public KeyValuePair<string, string> Value
        {
            get
            {
                return new KeyValuePair<string, string>(_cmbParameter.Text, _cmbValue.Text);
            }
            set
            {
                // A key that matches a listed item is selected from the list; otherwise it is put
                // into the box as free text, and the value box is handled the same way below. One
                // assignment can raise Modified more than once, since both selection and text may
                // change.
                var parameter = _parameters.FirstOrDefault(x => string.Equals(x.Value, value.Key));
                if (parameter != null)
                    _cmbParameter.SelectedItem = parameter;
                else
                    _cmbParameter.Text = value.Key;

                var val = _values.FirstOrDefault(x => string.Equals(x.Value, value.Value));
                if (val != null)
                    _cmbValue.SelectedItem = val;
                else
                    _cmbValue.Text = value.Value;
            }
        }

        public SetupOpenVinoParameter()
        {
            this.InitializeComponent();
            // The designer size, 374 by 46, becomes the smallest size the control can be shrunk
            // to.
            this.MinimumSize = this.Size;

            _parameters = new BindingList<Item<OpenVinoParameter>>();
            foreach (OpenVinoParameter parameter in Enum.GetValues(typeof(OpenVinoParameter)))
                _parameters.Add(new Item<OpenVinoParameter>(parameter));
            _cmbParameter.DataSource = _parameters;
            // Handlers are attached only after DataSource is set, so filling the lists in the
            // constructor raises no Modified.
            _cmbParameter.SelectedIndexChanged += new System.EventHandler(_cmbParameter_SelectedIndexChanged);
            _cmbParameter.TextChanged += new System.EventHandler(_cmbParameter_TextChanged);

            _values = new BindingList<Item<OpenVinoValue>>();
            foreach (OpenVinoValue val in Enum.GetValues(typeof(OpenVinoValue)))
                _values.Add(new Item<OpenVinoValue>(val));
            _cmbValue.DataSource = _values;
            _cmbValue.SelectedIndexChanged += new System.EventHandler(_cmbValue_SelectedIndexChanged);
            _cmbValue.TextChanged += new System.EventHandler(_cmbValue_TextChanged);
        }

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                if (_cmbParameter != null)
                {
                    _cmbParameter.SelectedIndexChanged -= new System.EventHandler(this._cmbParameter_SelectedIndexChanged);
                    _cmbParameter.TextChanged -= new System.EventHandler(this._cmbParameter_TextChanged);
                }
                if (_cmbValue != null)
                {
                    _cmbValue.SelectedIndexChanged -= new System.EventHandler(this._cmbValue_SelectedIndexChanged);
                    _cmbValue.TextChanged -= new System.EventHandler(this._cmbValue_TextChanged);
                }
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void _cmbValue_TextChanged(object sender, EventArgs e)
        {
            this.OnModified();
        }

        private void _cmbValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.OnModified();
        }

        private void _cmbParameter_TextChanged(object sender, EventArgs e)
        {
            this.OnModified();
        }

        private void _cmbParameter_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.OnModified();
        }

        #region Component Designer generated code

        /// <summary>
        /// Lays out the two labelled boxes side by side on a panel that fills the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._cmbValue = new System.Windows.Forms.ComboBox();
            this._cmbParameter = new System.Windows.Forms.ComboBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this._cmbValue);
            this.panel1.Controls.Add(this._cmbParameter);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(374, 46);
            this.panel1.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(204, 4);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Value";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Parameter";
            // 
            // _cmbValue
            // 
            this._cmbValue.FormattingEnabled = true;
            this._cmbValue.Location = new System.Drawing.Point(207, 22);
            this._cmbValue.Name = "_cmbValue";
            this._cmbValue.Size = new System.Drawing.Size(164, 21);
            this._cmbValue.TabIndex = 1;
            // 
            // _cmbParameter
            // 
            this._cmbParameter.FormattingEnabled = true;
            this._cmbParameter.Location = new System.Drawing.Point(3, 22);
            this._cmbParameter.Name = "_cmbParameter";
            this._cmbParameter.Size = new System.Drawing.Size(197, 21);
            this._cmbParameter.TabIndex = 0;
            // 
            // SetupOpenVinoParameter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "SetupOpenVinoParameter";
            this.Size = new System.Drawing.Size(374, 46);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private Panel panel1;
        private Label label2;
        private Label label1;
        private ComboBox _cmbValue;
        private ComboBox _cmbParameter;
    }
}
