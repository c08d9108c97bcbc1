/*
 * Tests four helpers through their public calls: a bounded registry read, host name resolution to
 * IPv4 text, writing to a numbered log file, and a camera ID lookup in a table. Each test sets up
 * its own input and asserts on the returned value or on the written file.
 */
using System;
using System.Data;
using System.IO;
using ASM970.Lib.RegistryAccess;
using ASM970.Lib.ResolveHost;
using ASM970.Lib.WriteLog;
using ASM970.Lib.XML;
using ASM970.monitor.WriteLog;
using Microsoft.Win32;
using Xunit;

namespace ASM970.monitor.ImageWindow.Tests
{
    /// <summary>
    /// The product's helpers that the image window rests on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void RegistryValueOutsideTheRangeOrMissingGivesTheDefault()
        {
            const string key = @"SOFTWARE\Lorvolin\ASM970\Monitor\ImageWindowTests";
            // The key is created under the local machine hive, so the test needs write access
            // there; the finally block removes the whole tree even when an assert fails.
            using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(key))
            {
                regKey.SetValue("Inside", 5000, RegistryValueKind.DWord);
                regKey.SetValue("Outside", 70000, RegistryValueKind.DWord);
            }
            try
            {
                ClsRegAccess reg = new ClsRegAccess();
                // With default 3000 and range 1000 to 60000, stored 5000 lies inside and comes
                // back, 70000 exceeds 60000 and yields 3000, and an absent value also yields 3000.
                Assert.Equal(5000, reg.getRegData(key, "Inside", 3000, 1000, 60000));
                Assert.Equal(3000, reg.getRegData(key, "Outside", 3000, 1000, 60000));
                Assert.Equal(3000, reg.getRegData(key, "Missing", 3000, 1000, 60000));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(key);
            }
        }

        [Fact]
        public void HostNamesResolveToIPv4AndUnknownNamesFail()
        {
            ClsResolveHostName resolver = new ClsResolveHostName();
            string ip = "";
            Assert.True(resolver.ResolveHostName("10.1.2.3", 5000, ref ip));
            Assert.Equal("10.1.2.3", ip);
            Assert.True(resolver.ResolveHostName("localhost", 5000, ref ip));
            Assert.Equal("127.0.0.1", ip);
            Assert.False(resolver.ResolveHostName("no-such-host.invalid", 5000, ref ip));
        }

        [Fact]
        public void LogLineLandsInTheWindowsLogFileWithItsLevel()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "ImageWindow_7.log");
            // Removing any earlier file keeps the assert from matching a line left by a previous
            // run; File.Delete does nothing when the file is absent.
            File.Delete(file);
            new ClsOutputLog(7).OutputLog("camera opened", LogLevel.INFORM);

            string line = File.ReadAllText(file);
            // The INFORM level is expected to appear as the tag [INFO] before the message.
            Assert.Contains("[INFO] camera opened", line);
        }

        [Fact]
        public void CameraIdIsLookedUpByRecorderAndChannel()
        {
            DataTable table = new DataTable();
            table.Columns.Add("IPAddress");
            table.Columns.Add("Channel", typeof(int));
            table.Columns.Add("CameraID");
            table.Rows.Add("192.0.2.5", 1, "101");
            table.Rows.Add("192.0.2.5", 2, "102");

            // A row must match both address and channel: channel 2 gives "102", while channel 3
            // with no row and a null table both give an empty string.
            Assert.Equal("102", XMLServerInfo.getASR500CameraID(2, "192.0.2.5", table));
            Assert.Equal("", XMLServerInfo.getASR500CameraID(3, "192.0.2.5", table));
            Assert.Equal("", XMLServerInfo.getASR500CameraID(1, "192.0.2.5", null));
        }
    }
}
