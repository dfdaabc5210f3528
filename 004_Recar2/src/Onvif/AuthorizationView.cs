/*
 * Lets the user enter credentials for a device node. Setting DeviceNode fills the host label and
 * both text boxes from the node. Logging in, by the button or by Enter in the password box, copies
 * the text boxes into the node's AccessCredentials and calls the node's Update.
 */
using System;
using System.Windows.Forms;
using Mallenom.Localization;
using Mallenom.Localization.WinForms;

namespace Recar2.Onvif
{
	/// <summary>
	/// Asks for the user name and password of a device that refused access; Log in stores them in
	/// the node and updates it again.
	/// </summary>
	class AuthorizationView : UserControl, IDeviceNodeView
	{
		private static LocalizationScope LocalizationScope { get; } = new LocalizationScope("AuthorizationView");

		private readonly Label _lblDevice = new Label { AutoSize = true, Location = new System.Drawing.Point(24, 24) };
		private readonly TextBox _txtUserName = new TextBox { Location = new System.Drawing.Point(130, 60), Width = 200 };
		private readonly TextBox _txtPassword = new TextBox { Location = new System.Drawing.Point(130, 90), Width = 200, UseSystemPasswordChar = true };
		private readonly Button _btnLogIn = new Button { Location = new System.Drawing.Point(255, 125), Width = 75, Text = "%LogIn%" };
		private DeviceNode _deviceNode;

		public AuthorizationView()
		{
			Controls.Add(_lblDevice);
			Controls.Add(new Label { AutoSize = true, Location = new System.Drawing.Point(24, 63), Text = "%UserName%" });
			Controls.Add(_txtUserName);
			Controls.Add(new Label { AutoSize = true, Location = new System.Drawing.Point(24, 93), Text = "%Password%" });
			Controls.Add(_txtPassword);
			Controls.Add(_btnLogIn);
			// Called after all controls are added, so the labels and the button are already in the
			// tree it localizes.
			this.Localize(LocalizationScope);
			_btnLogIn.Click += OnLogInClick;
			// Enter in the password box logs in; the user name box has no such handler.
			AcceptButton(_txtPassword);
		}

		private void AcceptButton(TextBox textBox) =>
			textBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) _btnLogIn.PerformClick(); };

		public DeviceNode DeviceNode
		{
			get => _deviceNode;
			set
			{
				_deviceNode = value;
				// A null node or a null address clears the label, and a null node also clears both
				// boxes.
				_lblDevice.Text = value?.Address?.Host ?? string.Empty;
				_txtUserName.Text = value?.AccessCredentials.UserName ?? string.Empty;
				_txtPassword.Text = value?.AccessCredentials.Password ?? string.Empty;
			}
		}

		private void OnLogInClick(object sender, EventArgs e)
		{
			// Without a node there is nowhere to store the credentials, so the click does nothing.
			if (DeviceNode == null)
				return;
			// The credentials object is changed in place, so the node already holds the new values
			// when Update runs.
			DeviceNode.AccessCredentials.UserName = _txtUserName.Text;
			DeviceNode.AccessCredentials.Password = _txtPassword.Text;
			DeviceNode.Update();
		}
	}
}
