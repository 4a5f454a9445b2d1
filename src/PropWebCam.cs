using System;
using EPControl;

namespace TelriRio
{
	/// <summary>
	/// The video capture device a WebCam uses.
	/// </summary>
	[Serializable]
	public class WebCamDevice
	{
		/// <summary>
		/// Index of the device in WebCamWnd.LoadDeviceList(); -1 is no device.
		/// </summary>
		public int DeviceIndex = -1;
	}

	/// <summary>
	/// The CameraDevice property.
	/// </summary>
	public class PropWebCam : clsProperty
	{
		/// <summary>
		/// The stored value is a WebCamDevice, a device index or its text; null is no device.
		/// </summary>
		public static WebCamDevice ToWebCamDevice(object value)
		{
			WebCamDevice device = value as WebCamDevice;
			if (device == null)
			{
				device = new WebCamDevice();
				if (value != null)
					device.DeviceIndex = clsProperty.ToInt(value);
			}
			return device;
		}
	}

	/// <summary>
	/// Descriptor of the CameraDevice property.
	/// </summary>
	public class PropWebCamDesc : clsPropertyDesc
	{
		public PropWebCamDesc(int id, bool flag, object defValue)
		{
			objProperty = new PropWebCam();
			objProperty.setProperty(defValue);
		}
	}
}
