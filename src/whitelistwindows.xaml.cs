/*
 * Lets the user edit the cow direct.txt list: it is loaded into a text box when the window opens
 * and written back when saved.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace SSLSpeedy
{
    /// <summary>
    /// whitelistwindows.xaml 的交互逻辑
    /// </summary>
    public partial class whitelistwindows : Window
    {
        string filePath = AppDomain.CurrentDomain.BaseDirectory + @"\cow\direct.txt";

        public whitelistwindows()
        {
            InitializeComponent();
            if (File.Exists(filePath))
                wld.Text = File.ReadAllText(filePath);
            // Done after the load so that the save button starts disabled until the user edits.
            savewdbt.IsEnabled = false;
        }

        private void wld_TextChanged(object sender, TextChangedEventArgs e)
        {
            savewdbt.IsEnabled = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Overwrites the whole file, creating it if it is missing.
            File.WriteAllText(filePath,wld.Text);
            savewdbt.IsEnabled = false;
            MessageBox.Show("saved, please reconnect 保存成功你需要断开再连接方可生效");
        }
    }
}
