using CentralDataManager;
using DataModel;
using Pollux;
using Pollux.SelectionHandler;
using System.Windows;
using Util;

namespace Pollux.Util
{
	/// <summary>
	/// Modi, in denen die Pollux-Eingabe angesprochen werden kann
	/// </summary>
	public enum PBModes
	{
		/// <summary>
		/// MODE_POINT is the first member and therefore the default value of the enum.
		/// </summary>
		MODE_POINT,
		MODE_EDGE,
		MODE_SURFACE,
		MODE_SURFACE_ADD,
		MODE_HOLE,
		MODE_LASTFALL,
		MODE_LFK
	}
}
