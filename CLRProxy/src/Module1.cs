/*
 * Exposes flat entry points for a native caller. Each one passes raw pointers to the matching
 * static method on CLRPlugMgr, and only LoadAllCLRPlug converts an argument first. Calls that take
 * a guid look the plugin up in the registry that LoadAllCLRPlug fills. That registry starts empty,
 * so those calls find nothing until loading has run.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Resources;

internal class Module1
{
    /// <summary>
    /// Always returns 1, however many plugins loaded or failed. Use GetCLRPlugCount to see how many
    /// were registered.
    /// </summary>
    internal static unsafe int LoadAllCLRPlug(char* clrRootPath, IValidateCode* lpIValidateCode, ITLGameChargeMgr* lpTLGameChargeMgr)
    {
        CLRPlugMgr.LoadAllCLRPlug(new string(clrRootPath), lpIValidateCode, lpTLGameChargeMgr);
        return 1;
    }

    /// <summary>
    /// Counts only registered plugins. Skipped files, failed loads and DLLs without the interface
    /// type are not included.
    /// </summary>
    internal static int GetCLRPlugCount()
    {
        return CLRPlugMgr.GetAssemblyCount();
    }

    internal static unsafe int GetCLRPlugInfo(int order, int* type, char** plugName, char** plugUrl, char** author, char** version, char** guid)
    {
        return CLRPlugMgr.GetCLRPlugInfo(order, type, plugName, plugUrl, author, version, guid);
    }

    /// <summary>
    /// Returns null if the guid has no registered plugin.
    /// </summary>
    internal static unsafe HWND__* CreatePlugUI(char* guid, char* gameName, char* paramInfo)
    {
        return CLRPlugMgr.CreatePlugUI(guid, gameName, paramInfo);
    }

    /// <summary>
    /// This wrapper and the ones below pass every pointer through unchanged, including the char**
    /// out parameters.
    /// </summary>
    internal static unsafe int SerialPlugParamInfo(char* guid, char* gameName, char** paramInfo)
    {
        return CLRPlugMgr.SerialPlugParamInfo(guid, gameName, paramInfo);
    }

    internal static unsafe int UserEnterParamValid(char* guid, char* gameName, char** validInfo)
    {
        return CLRPlugMgr.UserEnterParamValid(guid, gameName, validInfo);
    }

    internal static unsafe int ChargeGame(char* guid, char* cardId, char* cardPass, int cardType, char* userName, char* otherInfo, char* paramInfo, char** lastErrorInfo)
    {
        return CLRPlugMgr.ChargeGame(guid, cardId, cardPass, cardType, userName, otherInfo, paramInfo, lastErrorInfo);
    }

    internal static unsafe int GetChargeGameName(char* guid, char* paramInfo, char** ChargeGameName)
    {
        return CLRPlugMgr.GetChargeGameName(guid, paramInfo, ChargeGameName);
    }

    internal static unsafe int GetChargeOtherDesc(char* guid, char* paramInfo, char** ChargeOtherDesc)
    {
        return CLRPlugMgr.GetChargeOtherDesc(guid, paramInfo, ChargeOtherDesc);
    }

    internal static unsafe int GetSupportCardTypes(char* guid, char** supportCardTypes)
    {
        return CLRPlugMgr.GetSupportCardTypes(guid, supportCardTypes);
    }

    internal static unsafe int GetSupportGames(char* guid, char** supportGames)
    {
        return CLRPlugMgr.GetSupportGames(guid, supportGames);
    }
}
