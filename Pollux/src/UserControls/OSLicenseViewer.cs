/*
 * Shows a fixed table of libraries in a window built entirely in code. The constructor sets the
 * size and position and puts a read-only DataGrid over the shared static list as its only content.
 * The grid creates its columns from the public properties of OpenSourceLibrary, and each list
 * entry becomes one row in list order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Pollux.UserControls
{
    /// <summary>
    /// Lists the open-source libraries the program uses, with their licences.
    /// </summary>
    public class OSLicenseViewer : Window
    {
        /// <summary>
        /// Static and readonly, so every window opened shows the same list and no instance can swap
        /// it out; showing another library needs only one more entry here.
        /// </summary>
        private static readonly List<OpenSourceLibrary> Libraries = new List<OpenSourceLibrary>
        {
            new OpenSourceLibrary { Name = "MaterialDesignInXamlToolkit", ProjectUrl = "https://github.com/MaterialDesignInXAML/MaterialDesignInXamlToolkit", Author = "James Willock", CopyrightNotice = "Copyright (c) James Willock", ProjectLicense = LicenseType.MIT },
            new OpenSourceLibrary { Name = "Dragablz", ProjectUrl = "https://github.com/ButchersBoy/Dragablz", Author = "James Willock", CopyrightNotice = "Copyright (c) James Willock", ProjectLicense = LicenseType.MIT },
            new OpenSourceLibrary { Name = "LiveCharts", ProjectUrl = "https://github.com/Live-Charts/Live-Charts", Author = "Alberto Rodriguez", CopyrightNotice = "Copyright (c) Alberto Rodriguez", ProjectLicense = LicenseType.MIT },
            new OpenSourceLibrary { Name = "Extended WPF Toolkit", ProjectUrl = "https://github.com/xceedsoftware/wpftoolkit", Author = "Xceed Software Inc.", CopyrightNotice = "Copyright (c) Xceed Software Inc.", ProjectLicense = LicenseType.MSPL },
            new OpenSourceLibrary { Name = "Squirrel.Windows", ProjectUrl = "https://github.com/Squirrel/Squirrel.Windows", Author = "GitHub", CopyrightNotice = "Copyright (c) GitHub", ProjectLicense = LicenseType.MIT },
            new OpenSourceLibrary { Name = "Triangle.NET", ProjectUrl = "https://github.com/wo80/Triangle.NET", Author = "Christian Woltering", CopyrightNotice = "Copyright (c) Christian Woltering", ProjectLicense = LicenseType.MIT },
            new OpenSourceLibrary { Name = "NLog", ProjectUrl = "https://nlog-project.org", Author = "Jaroslaw Kowalski, Kim Christensen, Julian Verdurmen", CopyrightNotice = "Copyright (c) Jaroslaw Kowalski, Kim Christensen, Julian Verdurmen", ProjectLicense = LicenseType.BSD3 },
            new OpenSourceLibrary { Name = "OOFEM", ProjectUrl = "http://www.oofem.org", Author = "Borek Patzak", CopyrightNotice = "Copyright (c) Borek Patzak", ProjectLicense = LicenseType.LGPL21 },
        };

        public OSLicenseViewer()
        {
            Title = "Open-Source-Lizenzen";
            Width = 900;
            Height = 350;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // AutoGenerateColumns keeps its default, so the grid makes one column per public
            // property of OpenSourceLibrary, and ProjectLicense appears as the name of its enum
            // member. IsReadOnly stops the grid from editing or adding rows in the shared list.
            Content = new DataGrid { ItemsSource = Libraries, IsReadOnly = true };
        }
    }
}
