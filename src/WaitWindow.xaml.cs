/*
 * Always-on-top progress window whose message can be set directly or, through
 * InvokeSetProcessText, from another thread via the Dispatcher. Closing it by any means calls
 * MainWindow.StopQuery.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AwsDynamoDBQueryApp
{
    /// <summary>
    /// WaitWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class WaitWindow : Window
    {
        public WaitWindow()
        {
            InitializeComponent();
            this.Topmost = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.StopQuery();
        }
        public void SetProcessText(String text )
        {
            m_label.Content = text;
        }
        public void InvokeSetProcessText(String text)
        {
            // Invoke blocks the calling thread until the UI thread has applied the text.
            Dispatcher.Invoke(() =>
            {
                m_label.Content = text;
            });
        }
     }
}
