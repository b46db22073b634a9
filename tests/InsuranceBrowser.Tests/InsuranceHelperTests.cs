/*
 * Checks the helper library's local stores and process settings. DefaultConfig, CacheData and
 * PolicyRecordUtil are written through one instance and read back through a new one, keyed by a
 * fresh value from Ui.Unique, so each test starts with nothing stored. CompanyConfig chooses an
 * open type from the client code, ProxySetting switches the process proxy and the user's Internet
 * Settings registry key, and Unicode escapes text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using InsuranceHelper;
using InsuranceHelper.Database;
using InsuranceHelper.Util;
using Microsoft.Win32;
using Xunit;

namespace InsuranceBrowser.Tests
{
    /// <summary>
    /// The local state and settings the shell's jobs rest on.
    /// </summary>
    public class InsuranceHelperTests
    {
        [Fact]
        public void DefaultConfigKeepsEachDefaultPerCompanyChannelAndUrlUntilClearedOrDeleted()
        {
            var manNo = Ui.Unique("m");
            var config = new DefaultConfig(manNo);
            Assert.Null(config.GetDefaultOptionName("1"));
            // Option and channel are keyed by company id, the URL by channel id ("10"), and the
            // account by URL id ("u10"), so the keys chain from one level to the next.
            config.SetDefaultOption("1", "newWindow");
            config.SetDefaultChannel("1", "10");
            config.SetDefaultChannel("2", "20");
            config.SetDefaultUrl("10", "u10");
            config.SetDefaultAccount("u10", "a1");
            // Until Save, a second instance for the same user sees none of these settings.
            Assert.Null(new DefaultConfig(manNo).GetDefaultChannelId("1"));
            config.Save();

            var read = new DefaultConfig(manNo);
            Assert.Equal("newWindow", read.GetDefaultOptionName("1"));
            Assert.Equal("10", read.GetDefaultChannelId("1"));
            Assert.Equal("20", read.GetDefaultChannelId("2"));
            Assert.Equal("u10", read.GetDefaultUrlId("10"));
            Assert.Equal("a1", read.GetDefaultAccountId("u10"));
            // Channel "20" was never given a URL, and another user number sees no settings at all.
            Assert.Null(read.GetDefaultUrlId("20"));
            Assert.Null(new DefaultConfig(Ui.Unique("m")).GetDefaultOptionName("1"));

            // Clearing one company's channel leaves the others; company "2" still gives "20" after
            // the save.
            read.ClearDefaultChannel("1");
            read.ClearDefaultUrl("10");
            read.ClearDefaultAccount("u10");
            read.Save();
            read = new DefaultConfig(manNo);
            Assert.Null(read.GetDefaultChannelId("1"));
            Assert.Equal("20", read.GetDefaultChannelId("2"));
            Assert.Null(read.GetDefaultUrlId("10"));
            Assert.Null(read.GetDefaultAccountId("u10"));

            // Delete empties this instance and removes the stored copy, so a new instance for the
            // user finds nothing.
            read.Delete();
            Assert.Null(read.GetDefaultOptionName("1"));
            Assert.Null(new DefaultConfig(manNo).GetDefaultChannelId("2"));
        }

        [Fact]
        public void CacheDataHoldsFailedPagesPerUser()
        {
            var manNo = Ui.Unique("m");
            var cache = new CacheData(manNo);
            Assert.False(cache.CheckData());
            // Add stores the item right away; the new instance below sees it without any save
            // call.
            cache.Add(new CacheItem() { CompName = "人保", Html = "<p>1</p>", Json = "{}", IsGongbao = true });

            var read = new CacheData(manNo);
            Assert.True(read.CheckData());
            Assert.Equal("<p>1</p>", read.Items[0].Html);
            Assert.True(read.Items[0].IsGongbao);
            Assert.False(new CacheData(Ui.Unique("m")).CheckData());

            // Remove also stores at once, so a fresh instance finds no data left.
            read.Remove(read.Items[0]);
            Assert.False(new CacheData(manNo).CheckData());
        }

        [Fact]
        public void PolicyRecordsArePerCompanyAndAccount()
        {
            var code = Ui.Unique("c");
            // With no file yet, ReadFile gives null rather than an empty list.
            Assert.Null(new PolicyRecordUtil(code, "u1").ReadFile());
            new PolicyRecordUtil(code, "u1").Save(new List<PolicyRecord>() { new PolicyRecord() { ID = "P10", Successful = true, DateTime = "2026-12-13 08:00:00" } });

            var read = new PolicyRecordUtil(code, "u1").ReadFile();
            Assert.Equal("P10", read[0].ID);
            Assert.True(read[0].Successful);
            Assert.Equal("2026-12-13 08:00:00", read[0].DateTime);
            // Records are kept per company code and account, so the same code with account u2
            // reads nothing.
            Assert.Null(new PolicyRecordUtil(code, "u2").ReadFile());
        }

        [Fact]
        public void OpenTypeFollowsTheCompanySettingsFile()
        {
            var config = new CompanyConfig();
            // "zbtf" opens in a Chromium tab and "ygbx" does not. With only OriginalClientCode set
            // to "tpy", the result is still a Chromium tab.
            config.UpdateConfig(new Customize(), new InsCompInfo() { ClientCode = "zbtf" });
            Assert.Equal(CompanyConfig.OpenType.ChromiumTab, config.OpenWebType);
            config.UpdateConfig(new Customize(), new InsCompInfo() { ClientCode = "ygbx" });
            Assert.NotEqual(CompanyConfig.OpenType.ChromiumTab, config.OpenWebType);
            config.UpdateConfig(new Customize(), new InsCompInfo() { OriginalClientCode = "tpy" });
            Assert.Equal(CompanyConfig.OpenType.ChromiumTab, config.OpenWebType);
        }

        [Fact]
        public void ProxySettingTurnsTheProcessProxyOnAndOff()
        {
            var target = new Uri("http://insurer.example/login");
            try
            {
                // The finally block resets the proxy even when an assertion fails, because the
                // registry values belong to the whole Windows user.
                ProxySetting.SetProxy("localhost:3128");
                Assert.Equal(new Uri("http://localhost:3128/"), WebRequest.DefaultWebProxy.GetProxy(target));
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings"))
                {
                    Assert.Equal(1, key.GetValue("ProxyEnable"));
                    Assert.Equal("localhost:3128", key.GetValue("ProxyServer"));
                }
            }
            finally
            {
                ProxySetting.SetProxy("");
            }
            // GetProxy returning the target itself means requests go direct, so an empty setting
            // turns the proxy off.
            Assert.Equal(target, WebRequest.DefaultWebProxy.GetProxy(target));
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings"))
            {
                Assert.Equal(0, key.GetValue("ProxyEnable"));
            }
        }

        [Fact]
        public void UnicodeEscapesOnlyNonAscii()
        {
            Assert.Equal("\\u7ca4A12345 \\u5f20\\u4e09", Unicode.ToUnicode("粤A12345 张三"));
        }
    }
}
