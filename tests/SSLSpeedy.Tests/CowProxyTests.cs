using System;
using System.IO;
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
    }
}
