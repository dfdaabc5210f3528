/*
 * A dialog for choosing a camera stream from discovered ONVIF devices. The sidebar's selection
 * feeds SelectedDeviceNode, which tracks that node's state changes and calls UpdateActiveView.
 * That method shows the authorization view, the video view or nothing in the main panel, depending
 * on the node's state. Apply stores the selected node's stream URI in StreamURI and closes with
 * OK, while Cancel closes with Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mallenom.Localization;
using Mallenom.Localization.WinForms;

namespace Recar2.Onvif
{
	public class OnvifWizardForm : Form
	{
		private static LocalizationScope LocalizationScope { get; } = new LocalizationScope("OnvifWizardForm");

		private Control _activeView;
		private readonly DevicesSidebarView _devicesSidebarView;
		private readonly DeviceView _deviceView;
		private readonly AuthorizationView _authorizationView;
		private DeviceNode _selectedDeviceNode;

		/// <summary>
		/// The new view gets the selected node and is shown before the old view is hidden. The old
		/// view's node is then set to null, which for DeviceView closes its stream.
		/// </summary>
		private Control ActiveView
		{
			get { return _activeView; }
			set
			{
				if(ReferenceEquals(_activeView, value))
					return;
				var oldActiveView = _activeView;
				_activeView = value;

				if(_activeView != null)
				{
					if(_activeView is IDeviceNodeView deviceNodeView)
					{
						deviceNodeView.DeviceNode = SelectedDeviceNode;
					}
					_activeView.Visible = true;
				}
				if(oldActiveView != null)
				{
					oldActiveView.Visible = false;
					if(oldActiveView is IDeviceNodeView deviceNodeView)
					{
						deviceNodeView.DeviceNode = null;
					}
				}
			}
		}

		private DeviceNode SelectedDeviceNode
		{
			get { return _selectedDeviceNode; }
			set
			{
				// Moves the StateChanged subscription from the old node to the new one, so only
				// the selected node can switch views.
				if(!ReferenceEquals(_selectedDeviceNode, value))
				{
					if(_selectedDeviceNode != null)
					{
						_selectedDeviceNode.StateChanged -= OnSelectedDeviceNodeStateChanged;
					}
					_selectedDeviceNode = value;
					if(_selectedDeviceNode != null)
					{
						_selectedDeviceNode.StateChanged += OnSelectedDeviceNodeStateChanged;
					}
					UpdateActiveView(value);
				}
			}
		}

		public OnvifWizardForm()
		{
			InitializeComponent();
			this.Localize(LocalizationScope);
			_devicesSidebarView = new DevicesSidebarView
			{
				Dock = DockStyle.Fill,
				Parent = _pnlDevices,
			};
			_deviceView = new DeviceView
			{
				Dock = DockStyle.Fill,
				Parent = _pnlMainView,
				Visible = false,
			};
			_authorizationView = new AuthorizationView
			{
				Dock = DockStyle.Fill,
				Parent = _pnlMainView,
				Visible = false,
			};
			_devicesSidebarView.SelectedDeviceNodeChanged += (s, e) =>
			{
				SelectedDeviceNode = _devicesSidebarView.SelectedDeviceNode;
			};

			Font = SystemFonts.MessageBoxFont;
		}

		private void UpdateActiveView(DeviceNode deviceNode)
		{
			if(deviceNode == null)
			{
				ActiveView = null;
				return;
			}

			// Only AuthorizationRequired and Ready have a view; any other state, such as None,
			// empties the main panel.
			switch(deviceNode.State)
			{
				case DeviceNodeState.AuthorizationRequired:
					_authorizationView.DeviceNode = deviceNode;
					ActiveView = _authorizationView;
					break;
				case DeviceNodeState.Ready:
					// The node is assigned before activation, so DeviceView ignores the ActiveView
					// setter's repeat assignment of the same node.
					_deviceView.DeviceNode = deviceNode;
					ActiveView = _deviceView;
					break;
				default:
					ActiveView = null;
					break;
			}
		}

		/// <summary>
		/// The disposed and selection checks run again inside the posted delegate, because the form
		/// may close or the selection may move before it runs. BeginInvoke can throw
		/// ObjectDisposedException once the form is disposed, and that is ignored.
		/// </summary>
		private void OnSelectedDeviceNodeStateChanged(object sender, EventArgs e)
		{
			if(IsDisposed)
				return;
			if(!ReferenceEquals(SelectedDeviceNode, sender))
				return;
			if(InvokeRequired)
			{
				try
				{
					BeginInvoke((MethodInvoker)(() =>
					{
						if(IsDisposed)
							return;
						if(!ReferenceEquals(SelectedDeviceNode, sender))
							return;
						UpdateActiveView(SelectedDeviceNode);
					}));
				}
				catch(ObjectDisposedException)
				{
				}
			}
			else
			{
				UpdateActiveView(SelectedDeviceNode);
			}
		}

		public string StreamURI { get; private set; }

		private void OnApplyClick(object sender, EventArgs e)
		{
			// With nothing selected, Apply does nothing and the dialog stays open.
			if(SelectedDeviceNode is not null)
			{
				StreamURI = SelectedDeviceNode.GetStreamUri();
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void OnCancelClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this._pnlDevices = new System.Windows.Forms.Panel();
			this._pnlMainView = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this._btnApply = new System.Windows.Forms.Button();
			this._btnCancel = new System.Windows.Forms.Button();

			this.tableLayoutPanel1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 252F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this._pnlDevices, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this._pnlMainView, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(805, 556);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// _pnlDevices
			// 
			this._pnlDevices.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnlDevices.Location = new System.Drawing.Point(0, 0);
			this._pnlDevices.Margin = new System.Windows.Forms.Padding(0);
			this._pnlDevices.Name = "_pnlDevices";
			this._pnlDevices.Size = new System.Drawing.Size(252, 516);
			this._pnlDevices.TabIndex = 0;
			// 
			// _pnlMainView
			// 
			this._pnlMainView.BackColor = System.Drawing.Color.White;
			this._pnlMainView.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnlMainView.Location = new System.Drawing.Point(252, 0);
			this._pnlMainView.Margin = new System.Windows.Forms.Padding(0);
			this._pnlMainView.Name = "_pnlMainView";
			this._pnlMainView.Size = new System.Drawing.Size(553, 516);
			this._pnlMainView.TabIndex = 1;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this._btnApply);
			this.panel1.Controls.Add(this._btnCancel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(252, 516);
			this.panel1.Margin = new System.Windows.Forms.Padding(0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(553, 40);
			this.panel1.TabIndex = 2;
			// 
			// btnApply
			// 
			this._btnApply.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this._btnApply.Location = new System.Drawing.Point(385, 8);
			this._btnApply.Name = "_btnApply";
			this._btnApply.Size = new System.Drawing.Size(75, 23);
			this._btnApply.TabIndex = 1;
			this._btnApply.Text = "%Apply%";
			this._btnApply.UseVisualStyleBackColor = true;
			this._btnApply.Click += new System.EventHandler(this.OnApplyClick);
			// 
			// btnCancel
			// 
			this._btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this._btnCancel.Location = new System.Drawing.Point(466, 8);
			this._btnCancel.Name = "_btnCancel";
			this._btnCancel.Size = new System.Drawing.Size(75, 23);
			this._btnCancel.TabIndex = 0;
			this._btnCancel.Text = "%Cancel%";
			this._btnCancel.UseVisualStyleBackColor = true;
			this._btnCancel.Click += new System.EventHandler(this.OnCancelClick);
			// 
			// OnvifWizardForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(805, 556);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "OnvifWizardForm";
			this.ShowIcon = false;
			this.Text = "%Title%";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Panel _pnlDevices;
		private System.Windows.Forms.Panel _pnlMainView;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button _btnApply;
		private System.Windows.Forms.Button _btnCancel;
		private IContainer components;
	}
}
