using System;
using System.Diagnostics;
using System.IO;

namespace SSLSpeedy
{
    class CowProxy
    {
        /// <summary>
        /// All three paths are built from the application base directory, so they depend on where
        /// the program folder sits.
        /// </summary>
        private string cowbinpath = AppDomain.CurrentDomain.BaseDirectory + "cow\\sslspeedycow.exe";
        private string cowconfpath = AppDomain.CurrentDomain.BaseDirectory + "cow\\cowconf.txt";
        private string cowlogpath = AppDomain.CurrentDomain.BaseDirectory + "cow\\log.txt";
        public void renewConf(int port, string user, string pass, bool isGlobal)
        {
            string cowtext = "";
            if (isGlobal)
            {
                cowtext = "listen = http://127.0.0.1:7777\n";
                cowtext += "alwaysProxy=true\n";
                cowtext += "estimateTarget = baidu.com\n";
                cowtext += "proxy = http://" + user + ":" + pass + "@127.0.0.1:" + port.ToString() +"\n";
                cowtext += "allowedClient = 127.0.0.1, 192.168.1.0/24, 10.0.0.0/8";
            }
            else
            {
                cowtext = "listen = http://127.0.0.1:7777\n";
                cowtext += "estimateTarget = baidu.com\n";
                cowtext += "proxy = http://" + user + ":" + pass + "@127.0.0.1:" + port.ToString() + "\n";
                cowtext += "allowedClient = 127.0.0.1, 192.168.1.0/24, 10.0.0.0/8";
            }
            // The whole file is replaced, so a restarted process sees only the latest settings.
            File.WriteAllText(cowconfpath, cowtext);

        }

        public string[] getLog()
        {
            // This placeholder is returned whenever reading the log throws, for example when the
            // file is missing or locked.
            string[] rs = { "please Disconnect to view the log" };
            try
            {
                rs = File.ReadAllLines(cowlogpath);
            }
            catch
            {
                return rs;
            }
            return rs;
        }

        public void stop()
        {
            // Kills every running process with this name, not only one started by this instance.
            var processes = Process.GetProcessesByName("sslspeedycow");
            foreach (var process in processes)
            {
                process.Kill();
            }
        }

        public void start()
        {
            Process myProc = new Process();
            myProc.StartInfo.RedirectStandardOutput = true;
            myProc.StartInfo.UseShellExecute = false;
            myProc.StartInfo.CreateNoWindow = true;
            myProc.StartInfo.FileName = cowbinpath;
            myProc.StartInfo.Arguments = "-rc " + cowconfpath;
            myProc.Start();
            // Standard output is redirected and then read asynchronously. No OutputDataReceived
            // handler is attached, so the lines are read and dropped.
            myProc.BeginOutputReadLine();
        }
    }
}
