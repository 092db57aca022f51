/*
 * Editor for serverlist.txt. The constructor loads the file into the text box, throwing if the
 * file is absent, and editing enables Save. Save overwrites the file and disables the button until
 * the next edit.
 */
using System;
using System.Windows;
using System.IO;
namespace SSLSpeedy
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
            // Setting the text here fires TextChanged, so Save starts out enabled.
            serverlist.Text = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "serverlist.txt");
        }

        private void Savebutton_Click(object sender, RoutedEventArgs e)
        {
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "serverlist.txt", serverlist.Text);
            savebutton.IsEnabled = false;
        }

        private void Serverlist_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                savebutton.IsEnabled = true;
            }
            catch
            {
                ;
            }
        }
    }
}
