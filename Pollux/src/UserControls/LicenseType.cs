/*
 * Lists four license kinds as enum values: MIT, MSPL, BSD3 and LGPL21.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Util;
using Pollux.UserControls.Auflager;
using System.Runtime.CompilerServices;
using Pollux;

namespace Pollux.UserControls
{
	public enum LicenseType
	{
		MIT,
		MSPL,
		BSD3,
		LGPL21
	}
}
