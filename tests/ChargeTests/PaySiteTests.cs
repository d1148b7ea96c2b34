/*
 * Charges real cards through the Jr and WY plug-ins against a pay site, which reads issued cards
 * from the file named by the PAYSITE_CARDS environment variable. IssueCard appends a fresh card
 * number and password there before each charge. The final test cuts the plug-ins off from the site
 * by redirecting the process-wide default web proxy.
 */
using System;
using System.IO;
using System.Net;
using Xunit;

/// <summary>
/// Charges through the Giant and NetEase plug-ins against the pay-site stand-in (run under
/// with-paysite).
/// </summary>
public class PaySiteTests
{
    public PaySiteTests()
    {
        PlugFolder.Load();
    }

    private static string IssueCard(string password)
    {
        // A new GUID in "N" form gives 32 hex digits, so each card is unused when a test starts.
        string cardNo = Guid.NewGuid().ToString("N");
        File.AppendAllText(Environment.GetEnvironmentVariable("PAYSITE_CARDS"), cardNo + " " + password + "\n");
        return cardNo;
    }

    [Fact]
    public void JrChargesAnIssuedCardAndRefusesAWrongPassword()
    {
        string card = IssueCard("secret");
        Assert.Equal(Tuple.Create(0, "卡号或密码错误"), PlugFolder.Charge(PlugFolder.Jr, card, "wrong", "alice"));
        Assert.Equal(Tuple.Create(1, "成功充值到帐号alice"), PlugFolder.Charge(PlugFolder.Jr, card, "secret", "alice"));
    }

    [Fact]
    public void WYChargesAnIssuedCardOnceAndRefusesAWrongPassword()
    {
        string card = IssueCard("secret");
        Assert.Equal(Tuple.Create(0, "卡号或密码错误"), PlugFolder.Charge(PlugFolder.WY, card, "wrong", "bob"));
        Assert.Equal(Tuple.Create(1, "未经测试的成功"), PlugFolder.Charge(PlugFolder.WY, card, "secret", "bob"));
        // Reusing the card that just succeeded must be refused with result 0.
        Assert.Equal(Tuple.Create(0, "该卡已被使用"), PlugFolder.Charge(PlugFolder.WY, card, "secret", "bob"));
    }

    [Theory]
    [InlineData(PlugFolder.Jr)]
    [InlineData(PlugFolder.WY)]
    public void AChargeThatReachesNoSiteFails(string plugGuid)
    {
        IWebProxy payProxy = WebRequest.DefaultWebProxy;
        // Points every WebRequest that uses the default proxy at a local port where the test
        // expects nothing to listen, so the charge cannot reach the site.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
        try
        {
            Assert.Equal(0, PlugFolder.Charge(plugGuid, IssueCard("secret"), "secret", "alice").Item1);
        }
        finally
        {
            // DefaultWebProxy is shared by the whole process, so it is restored even when the
            // assertion fails.
            WebRequest.DefaultWebProxy = payProxy;
        }
    }
}
