using System;
using System.IO;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A plug-in folder as the host finds it, loaded once through Module1 for every test: the three
/// plug-ins, the bridge's own libraries, a library without ChargeGamePlug.PlugInterface, a file that
/// is no library, and a second copy of the sample plug-in, whose GUID is already registered.
/// </summary>
public static unsafe class PlugFolder
{
    public const string Jr = "{9135992E-D17B-4731-AB0D-68E0E4121CA0}";
    public const string WY = "{37FE87DC-5959-40A0-8A56-5C7F2004FA22}";
    public const string Sample = "{14330F10-48CF-4909-90F9-4D8E8109A613}";

    private static readonly NativeCardTypeMgr cardTypes = new NativeCardTypeMgr();
    private static bool loaded;

    public static void Load()
    {
        if (loaded)
        {
            return;
        }
        string built = AppDomain.CurrentDomain.BaseDirectory;
        string folder = Path.Combine(Path.GetTempPath(), "plugs-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        foreach (string name in new[] { "CLRProxy.dll", "CommonDefine.dll", "JrChargePlug.dll", "WYChargePlug.dll", "SampleChargePlug.dll", "xunit.assert.dll" })
        {
            File.Copy(Path.Combine(built, name), Path.Combine(folder, name));
        }
        File.Copy(Path.Combine(built, "SampleChargePlug.dll"), Path.Combine(folder, "SampleChargePlugCopy.dll"));
        File.WriteAllText(Path.Combine(folder, "readme.txt"), "not a library");
        fixed (char* path = folder)
        {
            Assert.Equal(1, Module1.LoadAllCLRPlug(path, null, cardTypes.Pointer));
        }
        loaded = true;
    }

    /// <summary>
    /// Calls an entry point that hands a string out, giving its return value and the string.
    /// </summary>
    public delegate int StringOut(char* guid, char** text);

    public static Tuple<int, string> Call(string plugGuid, StringOut entry)
    {
        char* text = null;
        fixed (char* guid = plugGuid)
        {
            int result = entry(guid, &text);
            return Tuple.Create(result, text == null ? null : Program.Take(text));
        }
    }

    /// <summary>
    /// What the plug-ins' windows serialise for the account.
    /// </summary>
    public static string Serial(string account)
    {
        return Convert.ToBase64String(Encoding.Default.GetBytes("account=" + account));
    }

    /// <summary>
    /// Charges a card through Module1 for the account, as the host's charge flow does.
    /// </summary>
    public static Tuple<int, string> Charge(string plugGuid, string cardId, string cardPass, string account)
    {
        return Call(plugGuid, (g, answer) =>
        {
            fixed (char* id = cardId, pass = cardPass, user = account, other = "", paramInfo = Serial(account))
            {
                return Module1.ChargeGame(g, id, pass, 1, user, other, paramInfo, answer);
            }
        });
    }
}
