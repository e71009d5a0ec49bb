using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Network
{
	/// <summary>
	/// The device's own addresses.
	/// </summary>
	public static class IPManager
	{
		/// <summary>
		/// The first address of the family on a network interface that is up and not loopback;
		/// "" when there is none.
		/// </summary>
		public static string GetIP(ADDRESSFAM addfam)
		{
			AddressFamily family = addfam == ADDRESSFAM.IPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
			try
			{
				foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (item.OperationalStatus != OperationalStatus.Up || item.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					{
						continue;
					}
					foreach (UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
					{
						if (ip.Address.AddressFamily == family && !System.Net.IPAddress.IsLoopback(ip.Address))
						{
							return ip.Address.ToString();
						}
					}
				}
			}
			catch (NetworkInformationException)
			{
			}
			return "";
		}
	}
}
