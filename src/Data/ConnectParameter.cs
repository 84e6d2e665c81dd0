/*
 * Carries connection settings: an array of server addresses, an array of ports, a user ID and a
 * password.
 */
using System;

namespace DoPatch.Data
{
	internal class ConnectParameter
	{
		private string[] _ServerIPs;
		public string[] ServerIPs { get { return _ServerIPs; } }

		/// <summary>
		/// Ports are held in a separate array from ServerIPs, and the constructor does not compare
		/// the lengths of the two arrays.
		/// </summary>
		private int[] _ServerPorts;
		public int[] ServerPorts { get { return _ServerPorts; } }
		
		private string _UserID;
		public string UserID { get { return _UserID; } }

		private string _Password;
		public string Password { get { return _Password; } }

		private Action<int> _callback;
		public Action<int> callback { get { return _callback; } }

		public ConnectParameter(string[] ServerIPs, int[] ServerPorts, string UserID, string Password)
		{
			_ServerIPs = ServerIPs;
			_ServerPorts = ServerPorts;
			_UserID = UserID;
			_Password = Password;
		}
	}
}
