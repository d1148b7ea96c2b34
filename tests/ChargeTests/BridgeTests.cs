/*
 * Drives every Module1 entry point against the one plug-in folder PlugFolder.Load registers, and
 * reads each handed-out string through PlugFolder.Call, which frees it. All tests share the loaded
 * plug-ins, their windows and one card-type table, so expected values that earlier tests could
 * change are compared only relative to each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Every job through Module1, as the native host calls it.
/// </summary>
public unsafe class BridgeTests
{
    /// <summary>
    /// Fixes the game name at "game" so UserEnterParamValid fits the StringOut shape used by
    /// PlugFolder.Call.
    /// </summary>
    private static readonly PlugFolder.StringOut Valid =
        (g, s) => { fixed (char* game = "game") return Module1.UserEnterParamValid(g, game, s); };

    /// <summary>
    /// Runs for each test instance, but Load builds and registers the folder only the first time.
    /// </summary>
    public BridgeTests()
    {
        PlugFolder.Load();
    }

    /// <summary>
    /// Passing Serial(account) as the saved information makes the new window start with that
    /// account already entered.
    /// </summary>
    private static HWND__* OpenWindow(string plugGuid, string account)
    {
        fixed (char* guid = plugGuid, game = "game", saved = PlugFolder.Serial(account))
        {
            return Module1.CreatePlugUI(guid, game, saved);
        }
    }

    [Fact]
    public void LoadsAndCountsOnlyTheDistinctPlugins()
    {
        // The folder also holds a second copy of the sample plug-in, libraries without the plug-in
        // type and a text file, so 3 shows that none of these adds an entry.
        Assert.Equal(3, Module1.GetCLRPlugCount());
    }

    [Fact]
    public void ReadsEachPluginsInformationByOrder()
    {
        List<string> guids = new List<string>();
        for (int order = 0; order < 3; order++)
        {
            int type;
            char* name, url, author, version, guid;
            Assert.Equal(1, Module1.GetCLRPlugInfo(order, &type, &name, &url, &author, &version, &guid));
            string plugGuid = Program.Take(guid);
            guids.Add(plugGuid);
            string[] info = { Program.Take(name), Program.Take(url), Program.Take(author), Program.Take(version) };
            // Every one of the three plug-ins is expected to report type 1; only the sample's
            // strings are checked in full.
            Assert.Equal(1, type);
            if (plugGuid == PlugFolder.Sample)
            {
                Assert.Equal(new[] { "测试插件", "w5.plugsite.example:5500", "中心", "1.0.0.2" }, info);
            }
        }
        // GUIDs are compared sorted, because an order follows the registry's key enumeration
        // rather than a fixed sequence.
        Assert.Equal(new[] { PlugFolder.Sample, PlugFolder.WY, PlugFolder.Jr }, guids.OrderBy(g => g));
    }

    [Fact]
    public void AnOrderOutOfRangeGivesNothing()
    {
        int type;
        char* name, url, author, version, guid;
        Assert.Equal(0, Module1.GetCLRPlugInfo(-1, &type, &name, &url, &author, &version, &guid));
        // 3 equals the count, so it is the first order past the end.
        Assert.Equal(0, Module1.GetCLRPlugInfo(3, &type, &name, &url, &author, &version, &guid));
    }

    [Fact]
    public void CardTypeIsAddedOnceAndFoundOnTheNextCall()
    {
        // Ids depend on which tests added card types first, so only equality across calls and
        // difference between plug-ins are checked.
        var first = PlugFolder.Call(PlugFolder.Jr, Module1.GetSupportCardTypes);
        var again = PlugFolder.Call(PlugFolder.Jr, Module1.GetSupportCardTypes);
        var other = PlugFolder.Call(PlugFolder.WY, Module1.GetSupportCardTypes);
        Assert.Equal(1, first.Item1);
        Assert.Equal(first, again);
        Assert.NotEqual(first.Item2, other.Item2);
    }

    [Fact]
    public void GivesThePluginsGames()
    {
        // The escaped literal holds a single backslash between the company and the pass name.
        Assert.Equal(Tuple.Create(1, "巨人游戏\\巨人通行证"), PlugFolder.Call(PlugFolder.Jr, Module1.GetSupportGames));
    }

    [Fact]
    public void CreatesTheWindowFilledFromSavedInformation()
    {
        HWND__* window = OpenWindow(PlugFolder.Sample, "alice");
        Assert.True(window != null);
        Assert.Equal("alice", Control.FromHandle((IntPtr)window).Controls.OfType<TextBox>().Single().Text);
    }

    [Fact]
    public void SerialisesWhatTheUserEntered()
    {
        // The serialised text must equal PlugFolder.Serial of what was typed: Base64 of
        // "account=bob" in the default encoding.
        Program.Type(OpenWindow(PlugFolder.Sample, ""), "bob");
        Assert.Equal(Tuple.Create(1, PlugFolder.Serial("bob")),
            PlugFolder.Call(PlugFolder.Sample, (g, s) => { fixed (char* game = "game") return Module1.SerialPlugParamInfo(g, game, s); }));
    }

    [Theory]
    [InlineData(PlugFolder.Jr)]
    [InlineData(PlugFolder.WY)]
    public void RefusesAnEmptyAccountAndTakesAnother(string plugGuid)
    {
        Program.Type(OpenWindow(plugGuid, ""), "");
        // An empty account comes back through the F branch: result 0, with the message after the
        // letter.
        Assert.Equal(Tuple.Create(0, "帐号不能为空!"), PlugFolder.Call(plugGuid, Valid));
        Program.Type(OpenWindow(plugGuid, ""), "carol");
        // A bare "T" answer gives 1 and an empty string.
        Assert.Equal(Tuple.Create(1, ""), PlugFolder.Call(plugGuid, Valid));
    }

    [Fact]
    public void GivesTheChargedGamesNameAndOtherDescription()
    {
        Assert.Equal(Tuple.Create(1, "巨人通行证"),
            PlugFolder.Call(PlugFolder.Jr, (g, s) => { fixed (char* info = PlugFolder.Serial("dan")) return Module1.GetChargeGameName(g, info, s); }));
        // An empty description still gives 1, because only a null string gives 0.
        Assert.Equal(Tuple.Create(1, ""),
            PlugFolder.Call(PlugFolder.Jr, (g, s) => { fixed (char* info = PlugFolder.Serial("dan")) return Module1.GetChargeOtherDesc(g, info, s); }));
    }

    [Fact]
    public void ChargesThroughTheSamplePlugin()
    {
        Assert.Equal(Tuple.Create(1, "充值成功的信息"), PlugFolder.Charge(PlugFolder.Sample, "1", "2", "eve"));
    }

    [Fact]
    public void AnUnknownGuidGivesZeroAndNoString()
    {
        // Call starts text at null, so an unwritten out-parameter shows as a null string here.
        const string unknown = "{00000000-0000-0000-0000-000000000000}";
        Tuple<int, string> nothing = Tuple.Create(0, (string)null);
        Assert.Equal(nothing, PlugFolder.Call(unknown, Module1.GetSupportCardTypes));
        Assert.Equal(nothing, PlugFolder.Call(unknown, Valid));
        Assert.Equal(nothing, PlugFolder.Charge(unknown, "1", "2", "eve"));
        fixed (char* guid = unknown, game = "game", saved = "")
        {
            Assert.True(Module1.CreatePlugUI(guid, game, saved) == null);
        }
    }
}
