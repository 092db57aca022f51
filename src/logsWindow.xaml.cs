/*
 * Shows the last 100 lines of the stunnel log. A DispatcherTimer rereads the log every 5 seconds
 * and is stopped when the window closes.
 */
using System.Windows;
using System.Windows.Threading;

    namespace SSLSpeedy
{
    /// <summary>
    /// logsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class logsWindow : Window
    {
        public logsWindow()
        {
            InitializeComponent();
            readLog();
            DispatcherTimer dt = new DispatcherTimer();
            dt.Tick += new System.EventHandler(dispatcherTimer_Tick);
            dt.Interval = new System.TimeSpan(0, 0, 5);
            dt.Start();
            Closed += (s, e) => dt.Stop();
        }

        //读取日志
        private void dispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            readLog();
        }
        public void readLog()
        {
            var str = "";
            stunnel st1 = new stunnel();
            string [] log = st1.getLog();
            for (int i=0;i<log.Length;i++)
            {
                // Lines before the last 100 are skipped. With 250 lines, only i = 150 to 249 are
                // kept.
                if (i <log.Length-100)
                {
                    continue;
                }
                str += log[i]+"\n";
            }
            stunnelLog.Text = str;
            stunnelLog.Focus();
            // Moves the caret to the end so the newest lines are in view.
            stunnelLog.Select(stunnelLog.Text.Length,2);
        }
    }
}
