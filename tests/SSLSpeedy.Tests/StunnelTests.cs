/*
 * Checks, against the files the stunnel class uses under the base directory, that renewConf writes
 * one client section per usable server entry and that getLog returns the log's lines or a single
 * message when the log is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace SSLSpeedy.Tests
{
    public class StunnelTests
    {
        // The path strings stunnel.cs uses; on Linux they are file names that hold backslashes.
        static readonly string conf = AppDomain.CurrentDomain.BaseDirectory + "stunnel\\config\\stunnel.conf";
        static readonly string log = AppDomain.CurrentDomain.BaseDirectory + "stunnel\\stunnel.log";

        [Fact]
        public void RenewConfWritesOneSectionPerServerPort()
        {
            new stunnel().renewConf(new List<string> { "3333:s1.example", "3334:jp.example:8443", "10:skipped.example" });
            var text = File.ReadAllText(conf);
            Assert.StartsWith("client = yes\n", text);
            // A "port:host" entry with no third part is expected to connect on 443;
            // "3334:jp.example:8443" keeps its own 8443.
            Assert.Contains("[proxy-3333]\naccept  = 127.0.0.1:3333\nconnect=s1.example:443\n", text);
            Assert.Contains("[proxy-3334]\naccept  = 127.0.0.1:3334\nconnect=jp.example:8443\n", text);
            Assert.DoesNotContain("skipped", text);
        }

        [Fact]
        public void RenewConfWithNoUsableServerKeepsTheConf()
        {
            // Seeding the file with a marker shows whether renewConf rewrote it.
            File.WriteAllText(conf, "kept");
            new stunnel().renewConf(new List<string> { "10:skipped.example" });
            Assert.Equal("kept", File.ReadAllText(conf));
        }

        [Fact]
        public void GetLogReadsTheLinesOrSaysWhyNot()
        {
            File.WriteAllText(log, "one\ntwo");
            Assert.Equal(new[] { "one", "two" }, new stunnel().getLog());
            // With the log gone, getLog is expected to answer one fixed line instead of throwing.
            File.Delete(log);
            Assert.Equal(new[] { "please Disconnect to view the log" }, new stunnel().getLog());
        }
    }
}
