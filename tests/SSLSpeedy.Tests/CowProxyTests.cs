using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace SSLSpeedy.Tests
{
    public class CowProxyTests
    {
        // The path string CowProxy.cs uses; on Linux it is a file name that holds a backslash.
        static readonly string conf = AppDomain.CurrentDomain.BaseDirectory + "cow\\cowconf.txt";

        [Fact]
        public void RenewConfPointsCowAtTheTunnelAndProxiesAllOnlyWhenGlobal()
        {
            var cow = new CowProxy();
            cow.renewConf(3334, "u", "p", false);
            var text = File.ReadAllText(conf);
            Assert.Contains("listen = http://127.0.0.1:7777\n", text);
            Assert.Contains("proxy = http://u:p@127.0.0.1:3334\n", text);
            Assert.DoesNotContain("alwaysProxy", text);

            cow.renewConf(3334, "u", "p", true);
            Assert.Contains("alwaysProxy=true\n", File.ReadAllText(conf));
        }

        [Fact]
        public void StartKeepsCowRunningWhileItWritesMuchOutput()
        {
            // A stand-in relay at the path CowProxy starts: it writes 1 MB to stdout, then leaves a mark.
            var bin = AppDomain.CurrentDomain.BaseDirectory + "cow\\sslspeedycow.exe";
            File.Delete(bin + ".done");
            File.WriteAllText(bin, "#!/bin/sh\nhead -c 1000000 /dev/zero\ntouch \"$0.done\"\n");
            File.SetUnixFileMode(bin, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            new CowProxy().start();
            var watch = Stopwatch.StartNew();
            while (!File.Exists(bin + ".done") && watch.Elapsed < TimeSpan.FromSeconds(10))
                Thread.Sleep(100);
            Assert.True(File.Exists(bin + ".done"));
        }
    }
}
