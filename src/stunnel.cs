/*
 * Builds a stunnel client config with one section per local port, starts tstunnel with it, kills
 * it by name and reads its log. renewConf must run before startStunnel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;

namespace SSLSpeedy
{
    class stunnel
    {
        string stunneldir = AppDomain.CurrentDomain.BaseDirectory + "stunnel\\";
        string stunnelbinpath = AppDomain.CurrentDomain.BaseDirectory + "stunnel\\bin\\tstunnel.exe";
        string stunnelconfpath = AppDomain.CurrentDomain.BaseDirectory + "stunnel\\config\\stunnel.conf";
        public void renewConf(List <string> server)
        {
            // The output path points the log into the stunnel folder, where getLog and
            // startStunnel expect it.
            string sunneltemplate = "client = yes\noutput=" + stunneldir+"stunnel.log"+"\n";
            foreach (var n in server)
            {
                var ns = n.Split(':');
                if (int.Parse(ns[0]) > 10)
                {
                    sunneltemplate += "[proxy-" + ns[0] + "]\n";
                    sunneltemplate += "accept  = 127.0.0.1:" + ns[0] + "\n";

                    string port = "443";
                    if (ns.Length > 2)
                        port = ns[2].Trim();
                    sunneltemplate += "connect=" + ns[1].Trim() + ":" + port + "\n\n";
                }
            }
            // Writing is skipped when the text is little more than the header, for example an
            // empty list with a short install path, which leaves the previous config in place.
            if(sunneltemplate.Length>100)
                System.IO.File.WriteAllText(stunnelconfpath, sunneltemplate);
        }

        public string[] getLog()
        {
            string rs = "please Disconnect to view the log";
            try
            {
                // FileShare.ReadWrite allows reading while tstunnel still holds the log open for
                // writing. On failure, the single placeholder line is returned.
                using (var fs = new FileStream(stunneldir+"stunnel.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var sr = new StreamReader(fs))
                    {
                        rs = sr.ReadToEnd();
                    }
                }
            }
            catch
            {
                ;
            }
            return rs.Split('\n');
        }

        public void stopStunnel()
        {
            var processes = Process.GetProcessesByName("tstunnel");
            foreach (var process in processes)
                process.Kill();
        }

        public void startStunnel()
        {
            try
            {
                // Truncates the log at each start, so the log window shows only the current
                // session.
                System.IO.File.WriteAllText(stunneldir + "stunnel.log", "");
            }
            catch
            {
                ;
            }
            Process myProc = new Process();
            myProc.StartInfo.RedirectStandardOutput = true;
            myProc.StartInfo.UseShellExecute = false;
            myProc.StartInfo.CreateNoWindow = true;
            myProc.StartInfo.FileName = stunnelbinpath;
            myProc.StartInfo.Arguments = stunnelconfpath;
            myProc.Start();
            myProc.BeginOutputReadLine();
        }
    }
}
