/*
 * Static entry points the host calls with raw pointers. Each one finds a plug-in by GUID, or by
 * position among the registered GUIDs, and calls a public static member of that plug-in's
 * ChargeGamePlug.PlugInterface type through reflection. Any string result goes to the host as
 * unmanaged UTF-16 memory, written through a char** parameter. An unknown GUID makes every call
 * return 0 and write nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// The host's calls on a registered plug-in, by its order or GUID.
/// </summary>
partial class CLRPlugMgr
{
    /// <summary>
    /// Returns 0 and writes no out-parameter when order is outside 0..Count-1. Otherwise it returns
    /// 1, even if some of the plug-in's strings were null and their targets were left unwritten.
    /// </summary>
    public static unsafe int GetCLRPlugInfo(int order, int* type, char** plugName, char** plugUrl, char** author, char** version, char** guid)
    {
        if (order < 0 || order >= plugAssemblys.Count)
        {
            return 0;
        }
        // The key list is rebuilt on every call, so order indexes the keys in their current
        // enumeration order.
        String plugGuid = new List<String>(plugAssemblys.Keys)[order];
        *type = (int)InvokePlug(plugGuid, "GetPlugType");
        PutString(InvokePlug(plugGuid, "GetPlugName"), plugName);
        PutString(InvokePlug(plugGuid, "GetPlugUrl"), plugUrl);
        PutString(InvokePlug(plugGuid, "GetPlugAuthor"), author);
        PutString(InvokePlug(plugGuid, "GetPlugVersion"), version);
        PutString(InvokePlug(plugGuid, "GetPlugGUID"), guid);
        return 1;
    }

    public static unsafe int SerialPlugParamInfo(char* guid, char* gameName, char** paramInfo)
    {
        // The plug-in member called here is SerialCurUserEnterInfo, and the game name is its only
        // argument.
        return PutString(InvokePlug(new string(guid), "SerialCurUserEnterInfo", new string(gameName)), paramInfo);
    }

    public static unsafe int UserEnterParamValid(char* guid, char* gameName, char** validInfo)
    {
        return PutResult(InvokePlug(new string(guid), "UserEnterParamValid", new string(gameName)), validInfo);
    }

    public static unsafe int ChargeGame(char* guid, char* cardId, char* cardPass, int cardType, char* userName, char* otherInfo, char* paramInfo, char** lastErrorInfo)
    {
        // cardType reaches the plug-in boxed as a long, not as an int.
        return PutResult(InvokePlug(new string(guid), "ChargeGame", new string(cardId), new string(cardPass), (long)cardType,
            new string(userName), new string(otherInfo), new string(paramInfo)), lastErrorInfo);
    }

    public static unsafe int GetChargeGameName(char* guid, char* paramInfo, char** ChargeGameName)
    {
        return PutString(InvokePlug(new string(guid), "GetChargeGameName", new string(paramInfo)), ChargeGameName);
    }

    public static unsafe int GetChargeOtherDesc(char* guid, char* paramInfo, char** ChargeOtherDesc)
    {
        return PutString(InvokePlug(new string(guid), "GetChargeOtherDesc", new string(paramInfo)), ChargeOtherDesc);
    }

    public static unsafe int GetSupportCardTypes(char* guid, char** supportCardTypes)
    {
        return PutString(InvokePlug(new string(guid), "GetPlugSupportCardTypes"), supportCardTypes);
    }

    public static unsafe int GetSupportGames(char* guid, char** supportGames)
    {
        return PutString(InvokePlug(new string(guid), "GetPlugSupportGames"), supportGames);
    }

    /// <summary>
    /// Calls the registered plug-in's static member; null when the identifier is not registered.
    /// </summary>
    private static Object InvokePlug(String plugGuid, String member, params Object[] args)
    {
        if (!plugAssemblys.ContainsKey(plugGuid))
        {
            return null;
        }
        // With a null target, the named member is called as a static method; an exception it
        // throws is not caught here.
        Type t = plugAssemblys[plugGuid].GetType("ChargeGamePlug.PlugInterface");
        return t.InvokeMember(member, BindingFlags.InvokeMethod, null, null, args);
    }

    /// <summary>
    /// Hands the plug-in's string out to the host, which frees it with Marshal.FreeHGlobal.
    /// </summary>
    private static unsafe int PutString(Object value, char** target)
    {
        // A null value, as from an unknown GUID, gives 0 and leaves *target as it was; any other
        // value must be a String.
        if (value == null)
        {
            return 0;
        }
        *target = (char*)Marshal.StringToHGlobalUni((String)value).ToPointer();
        return 1;
    }

    /// <summary>
    /// A plug-in's answer starts with T or F; the text after that letter goes out to the host.
    /// </summary>
    private static unsafe int PutResult(Object value, char** target)
    {
        String result = (String)value;
        if (result == null)
        {
            return 0;
        }
        // For example, the answer "F帐号不能为空!" hands out "帐号不能为空!" and returns 0, while "T" hands
        // out an empty string and returns 1. Any first letter other than T counts as failure, but
        // its text is still handed out.
        PutString(result.Substring(1), target);
        return result.StartsWith("T") ? 1 : 0;
    }
}
