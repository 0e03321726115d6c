using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Util.Helpers {
	public static class NetHelper {
		/// <summary>Release feed of the updater (a reserved .example host until the real one is configured).</summary>
		public static string PolluxUpdateUrl { get; } = "https://updates.pollux.example/releases";

		/// <summary>
		/// True if the update server answers on port 443 within 1.5 s; false at once without a network, never throws.
		/// </summary>
		public static bool CheckForInternetConnection() {
			try {
				if (!NetworkInterface.GetIsNetworkAvailable())
					return false;
				using (var client = new TcpClient()) {
					return client.ConnectAsync(new Uri(PolluxUpdateUrl).Host, 443).Wait(1500) && client.Connected;
				}
			} catch (Exception) {
				return false;
			}
		}
	}
}
