/*
 * A modal picker: it fills a list with the names from WebCamWnd.LoadDeviceList and, when OK is
 * clicked, copies the selected list index into nRet, which the caller reads once the dialog has
 * closed.
 */
using System;
using System.Windows.Forms;

namespace TelriRio
{
	/// <summary>
	/// Lets the user pick a video capture device; on OK, nRet is the index of the chosen device.
	/// </summary>
	public class dlgWebCam : Form
	{
		/// <summary>
		/// Stays -1 when the dialog is cancelled or closed, because only the OK click handler
		/// writes it.
		/// </summary>
		public int nRet = -1;
		private ListBox lstDevices = new ListBox();

		public dlgWebCam()
		{
			Button btnOK = new Button();
			Button btnCancel = new Button();

			Text = "Select video device";
			ClientSize = new System.Drawing.Size(300, 160);
			lstDevices.SetBounds(8, 8, 284, 112);
			btnOK.SetBounds(136, 128, 75, 24);
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Click += new EventHandler(btnOK_Click);
			btnCancel.SetBounds(217, 128, 75, 24);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			Controls.AddRange(new Control[] { lstDevices, btnOK, btnCancel });

			string[] devices = WebCamWnd.LoadDeviceList();
			if (devices != null)
			{
				lstDevices.Items.AddRange(devices);
				// Preselects the first device, so pressing OK without touching the list gives 0.
				lstDevices.SelectedIndex = 0;
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			nRet = lstDevices.SelectedIndex;
		}
	}
}
