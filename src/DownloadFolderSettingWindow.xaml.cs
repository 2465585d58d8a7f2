/*
 * A dialog that shows the saved download folder path. On OK it stores the typed text as the new
 * path, saves the user settings and closes.
 */
using System.Windows;

namespace AwsDynamoDBQueryApp
{
    public partial class DownloadFolderSettingWindow : Window
    {
        public DownloadFolderSettingWindow()
        {
            InitializeComponent();
            FolderPathTextBox.Text = Properties.Settings.Default.DownLoadFolderPath;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.DownLoadFolderPath = FolderPathTextBox.Text;
            Properties.Settings.Default.Save();
            Close();
        }
    }
}
