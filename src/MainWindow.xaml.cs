using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Net;
using System.IO;
using Microsoft.Win32;
using System.Windows.Markup;
using H.NotifyIcon;

namespace SSLSpeedy
{ 
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Base local port. The server at list index i gets the tunnel port proxyPortstart + i.
        /// </summary>
        private static int proxyPortstart = 3333;
        TaskbarIcon tbi = new TaskbarIcon();
        string serverlist = AppDomain.CurrentDomain.BaseDirectory+"serverlist.txt";
        /// <summary>
        /// Built-in entries in "host|label" form. initServerlist shows the label and tunnels to the
        /// host.
        /// </summary>
        string[] servers = {
                "s1.vpnservice.example|美国" ,
                "s2.vpnservice.example|洛杉矶" ,
                "jp0.vpnservice.example|日本" ,
                "jp2.vpnservice.example|日本" ,
                "jp3.vpnservice.example|日本" ,
                "uk.vpnservice.example|英国" ,
                "sg01.vpnservice.example|Sg"
            };
        /// <summary>
        /// Entries in "localPort:host" form passed to stunnel.renewConf, for example "3333:"
        /// followed by the first host.
        /// </summary>
        List<string> serverdomainlist = new List<string>();
        bool isGlobal = false;

        string tmpselectedServerFile = AppDomain.CurrentDomain.BaseDirectory + "\\data\\sslspeedytempselectedserverindex.dat";

        string logininfodata = System.IO.Path.GetTempPath()+"usernamepassword.dat";
        /// <summary>
        /// Read in a field initializer, so a missing api.url throws while the window is being
        /// constructed.
        /// </summary>
        string loginurl = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "\\api.url");
        int proxyPort = proxyPortstart;

        public MainWindow()
        {
            InitializeComponent();
            initsystem();
            // The application exits when the base directory contains any non-ASCII character.
            if(CheckEncode(AppDomain.CurrentDomain.BaseDirectory))
            {
                MessageBox.Show("Please place this programe under c:/ root directory \n\n 请将此文件夹直接放到c盘根目录下", "ERROR错误提示");
                Environment.Exit(0);
            }
            this.Closing += this.MainWindow_Closing;
            initServerlist(servers);
        }
        public bool CheckEncode(string srcString)
        {
            // Length counts UTF-16 chars, and any non-ASCII char takes at least two UTF-8 bytes,
            // so the byte count exceeds the length exactly when such a char is present. For
            // example, a path with one Chinese character has two more bytes than chars.
            int codeCount1 = srcString.Length;
            int codeCount2 = System.Text.Encoding.UTF8.GetBytes(srcString).Length;
            bool IsChanNum = false;
            if (codeCount1 < codeCount2)
            {
                IsChanNum = true;

            }
            return IsChanNum;
        }



        //初始化系统
        private void initsystem()
        {
            string u = "";
            string p = "";
            string r = "";
            try
            {
                // The file holds three lines: username, password and a remember flag. Any read or
                // index failure leaves all three empty, so the form stays blank.
                var str = File.ReadAllLines(logininfodata);
                u = str[0];
                p = str[1];
                r = str[2];
            }
            catch
            {
                ;
            }
            // Fields are restored only when the third line is non-empty.
            if (r.Length > 0)
            {
                username.Text = u;
                password.Password = p;
                RemeberBox.IsChecked = true;
            }
        }
        //记录登录信息
        private void writeLoginfo()
        {
            if (RemeberBox.IsChecked == true)
            {
                // The trailing "1" is the flag that initsystem checks. When the box is unchecked,
                // the file is emptied, so nothing is restored on the next start.
                var logininfotext = username.Text + "\n" + password.Password + "\n1";
                File.WriteAllText(logininfodata, logininfotext);
            }
            else
            {
                File.WriteAllText(logininfodata, "");
            }
        }

        //退出程序的时候清理所有代理
        private void MainWindow_Closing(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A fresh instance is enough here because both stop methods find their processes by
            // name.
            stunnel st1 = new stunnel();
            st1.stopStunnel();

            CowProxy cw1 = new CowProxy();
            cw1.stop();

            setProxy(false);
        }

        #region 以菜单方式退出
        private void sslspeedyClose(object sender, RoutedEventArgs e)
        {
            stunnel st1 = new stunnel();
            st1.stopStunnel();

            CowProxy cw1 = new CowProxy();
            cw1.stop();


            setProxy(false);
            Application.Current.Shutdown();
        }
        #endregion

        #region 窗口隐藏事件
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Minimizing hides the window entirely, and Window_Showme makes it visible again.
            if (this.WindowState == WindowState.Minimized)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Visibility = System.Windows.Visibility.Visible;
            }
        }//窗口隐藏
        private void Window_Showme(object sender, EventArgs e)
        {

            this.Visibility = System.Windows.Visibility.Visible;
            this.Focus();
            this.Activate();
            this.BringIntoView();

        }
        #endregion

        //根据代理状态，修改界面
        public void changeStatus(bool conencted)
        {
            // The server list can only be changed while connected, and the credentials only while
            // disconnected.
            if (conencted)
            {
                username.IsEnabled = false;
                password.IsEnabled = false;
                serverDropList.IsEnabled = true;
                LoginBt.Content = "Disconnect";
            }
            else
            {
                username.IsEnabled = true;
                password.IsEnabled = true;
                serverDropList.IsEnabled = false;
                LoginBt.Content = "Connect";
            }
        }

        //基本登录功能
        private void LoginProxy(object sender, RoutedEventArgs e)
        {
            // Proxy and processes are always stopped first, so a Connect starts clean and the
            // Disconnect branch needs only the UI update.
            stunnel st1 = new stunnel();
            CowProxy cw1 = new CowProxy();

            string svrtxtstr = "";

            //先停止客户端
            setProxy(false);
            st1.stopStunnel();
            cw1.stop();

            // The button label doubles as the connection state, and "Connect" means currently
            // disconnected.
            if (LoginBt.Content.ToString() == "Connect")
            {
                LoginBt.Content = "Login...";
                //----------------------获取服务器列表---------------
                bool isOK = true;
                // The request URL is used only when the cached list below is too short.
                string requesturl = loginurl + "&user=" + Uri.EscapeDataString(username.Text) + "&pass=" + Uri.EscapeDataString(password.Password);
                try
                {
                    svrtxtstr = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "serverlist.txt");
                }
                catch
                {
                    ;
                }
                // A cached file shorter than 20 chars counts as absent and triggers a download. A
                // longer one is used without contacting the login URL, and a downloaded response
                // is cached to serverlist.txt.
                if (svrtxtstr.Length < 20)
                {
                    try
                    {
                        using (WebClient MyWebClient = new WebClient())
                        {
                            try
                            {
                                if (MyWebClient.Proxy != null)
                                {
                                    // Setting the proxy to null makes this request bypass any
                                    // proxy settings.
                                    MyWebClient.Proxy = null;
                                }
                                Byte[] pageData = MyWebClient.DownloadData(requesturl); //从指定网站下载数据
                                svrtxtstr = Encoding.UTF8.GetString(pageData);
                                File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "serverlist.txt", svrtxtstr);
                                svrtxtstr = svrtxtstr.Replace('\r', '\n');
                                istatus.Text = "ready";
                            }
                            catch
                            {
                                istatus.Text = "Fail to login, please retry";
                                MessageBox.Show("无法连接到服务器登录接口");
                                changeStatus(false);
                                isOK = false;
                            }

                        }
                    }
                    catch
                    {
                        istatus.Text = "Fail to login, please retry";
                        MessageBox.Show("login fail vpn用户名或者密码错误");
                        isOK = false;
                        changeStatus(false);
                    }
                }
                // CR becomes LF so both CRLF and LF files split into lines. For example,
                // "a|x\r\nb|y" becomes ["a|x", "", "b|y"], and initServerlist skips the empty
                // entry because sp[1] throws.
                svrtxtstr = svrtxtstr.Replace('\r', '\n');
                try
                {
                    servers = svrtxtstr.Split('\n');
                    // A response with fewer than three lines is treated as a rejected login.
                    if (servers.Length < 3)
                    {
                        istatus.Text = "Fail to login, please retry";
                        MessageBox.Show("login fail vpn用户名或者密码错误");
                        isOK = false;
                        istatus.Foreground = Brushes.Red;
                        changeStatus(false);
                    }
                }
                catch
                {
                    isOK = false;
                    changeStatus(false);
                }

                //-----------------启动-------------
                if (isOK)
                {
                    // initServerlist must run first: it fills serverdomainlist for the stunnel
                    // config and sets proxyPort from the saved index for the cow config.
                    istatus.Text = "Ready";
                    initServerlist(servers);
                    st1.renewConf(serverdomainlist);
                    st1.startStunnel();
                    //设置代理
                    setProxy(true);

                    cw1.renewConf(proxyPort,username.Text,password.Password,isGlobal);
                    cw1.start();

                    //修改界面
                    changeStatus(true);

                    //保存登录状态
                    writeLoginfo();

                    // Runs a test request on a background thread, so the UI does not wait.
                    testProxy();
                }
            }//连接
            else
            {
                changeStatus(false);
            }

        }//登录代理
        public void setProxy(bool isSet)
        {
            // As a side effect, proxyPort is recomputed from the current selection. With nothing
            // selected (-1), it becomes 3332.
            proxyPort = proxyPortstart + serverDropList.SelectedIndex;

            winproxy wp = new winproxy();
            if (isSet) {
                // Both branches write the same address, and only the enable flag differs.
                wp.setProxy("http://127.0.0.1:7777", true);
            }
            else  {
                wp.setProxy("http://127.0.0.1:7777", false); 
            }
        }//设置代理状态

        public void initServerlist(string[] servers)
        {
            var proxyPort = proxyPortstart;
            serverdomainlist.Clear();
            serverDropList.Items.Clear();
            // proxyPort grows only for entries that parse, so ports stay consecutive across
            // skipped lines. For lines "h1|A", "bad" and "h2|B", the two servers get 3333 and
            // 3334.
            for (var i = 0; i < servers.Length; i++)
            {
                var sp = servers[i].Split('|');
                try
                {
                    serverDropList.Items.Add(sp[1]);
                    serverdomainlist.Add(proxyPort.ToString()+":"+ sp[0].Trim());
                    proxyPort++;
                }
                catch
                {
                    ;
                }
            }
            var selindex = 0;
            try
            {
               // The saved selection is restored from the first line of the file. A missing or
               // unparsable file falls back to index 0.
               var str = File.ReadAllLines(tmpselectedServerFile);
                selindex = int.Parse(str[0]);
            }
            catch (Exception){
                selindex = 0;
            }
            this.proxyPort = proxyPortstart + selindex;
            // Setting SelectedIndex can raise SelectionChanged, which runs changeServer.
            serverDropList.SelectedIndex = selindex;
        }//发布服务器列表

        private void changeServer()
        {

            //设置全局代理
            if (isGlobalcheckbox.IsChecked == true)
            {
                isGlobal = true;
            }
            else
            {
                isGlobal = false;
            }
            // renewConf below uses the proxyPort that setProxy sets, the base plus the selected
            // index. For example, index 2 gives 3335.
            int selindex = serverDropList.SelectedIndex;
            proxyPort = proxyPort + selindex;
            // Only a real selection is saved, which skips the -1 that appears while the list is
            // cleared.
            if (selindex >= 0)
            {
                File.WriteAllText(tmpselectedServerFile, selindex.ToString());
            }
            setProxy(true);

            CowProxy cw1 = new CowProxy();
            cw1.renewConf(proxyPort, username.Text, password.Password, isGlobal);
            // The config is rewritten before the restart, so the new process reads the new port
            // and mode.
            cw1.stop();
            cw1.start();
            testProxy();
        }
        private void serverDropList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            changeServer();
        }//转换服务器
        private void CheckGlobal(object sender, RoutedEventArgs e)
        {
            // changeServer reads the checkbox again, so the checkbox state decides the final
            // value.
            isGlobal = true;
            changeServer();
        }

        #region 菜单
        private void viewLogs(object sender, RoutedEventArgs e)
        {
            // Opens a window that shows the tail of the stunnel log.
            logsWindow lw1 = new logsWindow();
            lw1.IsAncestorOf(this);
            lw1.Show();
        }

        private void editservers(object sender, RoutedEventArgs e)
        {
            
        }
        private void showAbout(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Beta version,test only");

        }



        #endregion 菜单




        /// <summary>
        /// The result of the test only reaches the console.
        /// </summary>
        public void testProxy()
        {
            HTTPTEST test1 = new HTTPTEST();
            Thread ts = new Thread(test1.dotest);
            ts.Start();
        }

        private void setserver(object sender, RoutedEventArgs e)
        {
            // Window1 edits serverlist.txt, which the next Connect uses if the file holds at least
            // 20 chars.
            Window window1 = new Window1();
            window1.Show();
        }//切换服务器连接文件

        /// <summary>
        /// A command that can always execute and shows its parameter's text. CanExecuteChanged is
        /// never raised.
        /// </summary>
        public class ShowMessageCommand : ICommand
        {
            public void Execute(object parameter)
            {
                MessageBox.Show(parameter.ToString());
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;
        }
    }//主程序

    /// <summary>
    /// Makes one request; only a WebException is caught, and its Status is written to the console.
    /// </summary>
    public class HTTPTEST
    {
        public void dotest()
        {
                using (WebClient wc = new WebClient())
                {
                    try
                    {
                        // Attempt to download a webpage to verify DNS resolution.
                        wc.DownloadData("http://google.com/generate_204");
                    }
                    catch (WebException e)
                    {
                        // Query the WebException.Status property.
                        Console.WriteLine(e.Status);
                    }
                }
        }
    }
}
