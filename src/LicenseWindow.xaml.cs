using System.IO;
using System.Reflection;
using System.Windows;

namespace SXController
{
    /// <summary>
    /// LicenseWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class LicenseWindow : Window
    {
        public LicenseWindow()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var parent = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
            // ReadAllText throws if License.txt is missing, and nothing here catches it.
            string licenseText = System.IO.File.ReadAllText(parent + @"\License.txt");

            _txtBox.Text = licenseText;
            var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            _txtSoftInfo.Text = version.ProductName + "\nVersion " + version.ProductVersion + "\n" + version.LegalCopyright;
        }
    }
}
