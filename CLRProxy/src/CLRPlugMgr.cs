using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CommonDefine;


partial class CLRPlugMgr
{
    /// <summary>
    /// Keyed by the identifier each plug-in reports, so a second plug-in returning an existing
    /// identifier fails to register.
    /// </summary>
    protected static Dictionary<String, Assembly> plugAssemblys;
    protected static unsafe IValidateCode* lpValidateCode;
    protected static unsafe ITLGameChargeMgr* lpGameChargeMgr;

    static unsafe CLRPlugMgr()
    {
        plugAssemblys = new Dictionary<string, Assembly>();
        lpValidateCode = null;
        lpGameChargeMgr = null;
    }

    public static unsafe void LoadAllCLRPlug(String rootPath, IValidateCode* lpIValidateCode, ITLGameChargeMgr* lpIGameChargeMgr)
    {
        // Stored before loading because LoadAssemblyByPath wraps these pointers for every plug-in.
        lpValidateCode = lpIValidateCode;
        lpGameChargeMgr = lpIGameChargeMgr;

        String[] allPlugPath = Directory.GetFiles(rootPath);
        foreach (String path in allPlugPath)
        {
            // The bridge's own libraries share the folder and are skipped; the match is exact and
            // case-sensitive, unlike the extension test below.
            if (String.Compare(Path.GetFileName(path), "CLRProxy.dll", false) == 0 ||
                String.Compare(Path.GetFileName(path), "CommonDefine.dll", false) == 0 
                )
            {
                continue;
            }
            if (String.Compare(Path.GetExtension(path), ".dll", StringComparison.OrdinalIgnoreCase) == 0)
            {
                LoadAssemblyByPath(path);
            }   
        }
    }

    public static unsafe void LoadAssemblyByPath(String path)
    {
        CommonDefine.ITLValidateCode tlValidateCode = null;
        CommonDefine.ITLGameChargeMgr tlGameChargeMgr = null;
        String plugGuid = null;

        try
        {
            // Any library without the ChargeGamePlug.PlugInterface type is loaded but never
            // registered.
            Assembly asm = Assembly.LoadFrom(path);
            Type t = asm.GetType("ChargeGamePlug.PlugInterface");
            if (t != null)
            {
                tlValidateCode = new TLValidateCodeImpl(lpValidateCode);
                tlGameChargeMgr = new TLGameChargeMgrImpl(lpGameChargeMgr);
                // InitPlug and GetPlugGUID are static members, hence the null target; InitPlug
                // runs before the identifier is read.
                t.InvokeMember("InitPlug", BindingFlags.InvokeMethod, null, null, new object[2] { tlValidateCode, tlGameChargeMgr });
                plugGuid = (String)t.InvokeMember("GetPlugGUID", BindingFlags.InvokeMethod, null, null, new object[0]);
                // Add throws on a duplicate identifier, leaving that plug-in initialised but
                // unregistered.
                plugAssemblys.Add(plugGuid, asm);
            }
        }
        catch (System.Exception ex)
        {
            // Every load failure, including a duplicate identifier, is swallowed so one bad
            // library does not stop the rest.
            ex.ToString();
        }      
    }

    public static int GetAssemblyCount()
    {
        return plugAssemblys.Count;
    }

    public static unsafe HWND__* CreatePlugUI(char* guid, char* gameName, char* paramInfo)
    {
        String plugGuid = new string(guid);
        String plugGameName = new string(gameName);
        String plugParamInfo = new string(paramInfo);
        if (plugAssemblys.ContainsKey(plugGuid))
        {
            Type t = plugAssemblys[plugGuid].GetType("ChargeGamePlug.PlugInterface");
            if (t != null)
            {
                Object[] args = new object[2] { plugGameName, plugParamInfo };
                // The plug-in's CreatePlugUI must return the window handle as an IntPtr; the cast
                // fails for any other type.
                IntPtr handle = (IntPtr)t.InvokeMember("CreatePlugUI", BindingFlags.InvokeMethod, null, null, args);
                return (HWND__*)handle.ToPointer();
            } 
        } 
        return null;
    }

    public static unsafe int GetCLRPlugInfo(int order, int* type, char** plugName, char** plugUrl, char** author, char** version, char** guid)
    {
        if (order < 0 || order >= plugAssemblys.Count)
        {
            return 0;
        }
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
        return PutString(InvokePlug(new string(guid), "SerialCurUserEnterInfo", new string(gameName)), paramInfo);
    }

    public static unsafe int UserEnterParamValid(char* guid, char* gameName, char** validInfo)
    {
        return PutResult(InvokePlug(new string(guid), "UserEnterParamValid", new string(gameName)), validInfo);
    }

    public static unsafe int ChargeGame(char* guid, char* cardId, char* cardPass, int cardType, char* userName, char* otherInfo, char* paramInfo, char** lastErrorInfo)
    {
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
        Type t = plugAssemblys[plugGuid].GetType("ChargeGamePlug.PlugInterface");
        return t.InvokeMember(member, BindingFlags.InvokeMethod, null, null, args);
    }

    /// <summary>
    /// Hands the plug-in's string out to the host, which frees it with Marshal.FreeHGlobal.
    /// </summary>
    private static unsafe int PutString(Object value, char** target)
    {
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
        PutString(result.Substring(1), target);
        return result.StartsWith("T") ? 1 : 0;
    }
}
