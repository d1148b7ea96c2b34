/*
 * Finds plugin DLLs in a folder and loads each one. Any DLL that exposes the static type
 * ChargeGamePlug.PlugInterface is initialised and registered under the GUID it reports. Later
 * calls find the plugin by that GUID and forward requests such as building its UI. LoadAllCLRPlug
 * must run first: it stores the host interface pointers in static fields, and LoadAssemblyByPath
 * wraps whatever those fields hold when it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CommonDefine;


partial class CLRPlugMgr
{
    /// <summary>
    /// Key is the string returned by the plugin's GetPlugGUID. The default comparer is ordinal and
    /// case-sensitive.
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
        lpValidateCode = lpIValidateCode;
        lpGameChargeMgr = lpIGameChargeMgr;

        // GetFiles with no pattern returns only top-level files, so subfolders are never scanned.
        String[] allPlugPath = Directory.GetFiles(rootPath);
        foreach (String path in allPlugPath)
        {
            // The file-name check is case-sensitive, but the extension check below ignores case,
            // so "Plug.DLL" still loads.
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
            Assembly asm = Assembly.LoadFrom(path);
            Type t = asm.GetType("ChargeGamePlug.PlugInterface");
            if (t != null)
            {
                tlValidateCode = new TLValidateCodeImpl(lpValidateCode);
                tlGameChargeMgr = new TLGameChargeMgrImpl(lpGameChargeMgr);
                // InitPlug runs before the GUID is read. Each plugin gets its own wrapper objects
                // around the same shared host pointers.
                t.InvokeMember("InitPlug", BindingFlags.InvokeMethod, null, null, new object[2] { tlValidateCode, tlGameChargeMgr });
                plugGuid = (String)t.InvokeMember("GetPlugGUID", BindingFlags.InvokeMethod, null, null, new object[0]);
                // If a GUID is already registered, Add throws. The catch below then leaves that
                // assembly loaded and already initialised, but unregistered.
                plugAssemblys.Add(plugGuid, asm);
            }
        }
        catch (System.Exception ex)
        {
            // Any exception from loading, reflection or registration ends up here, and that file
            // is skipped.
            ex.ToString();
        }      
    }

    public static int GetAssemblyCount()
    {
        return plugAssemblys.Count;
    }

    /// <summary>
    /// Each char* is read as a null-terminated UTF-16 string. The method returns null when the GUID
    /// is not registered or the type is missing. The plugin's CreatePlugUI must return a boxed
    /// IntPtr, or the cast throws.
    /// </summary>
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
                IntPtr handle = (IntPtr)t.InvokeMember("CreatePlugUI", BindingFlags.InvokeMethod, null, null, args);
                return (HWND__*)handle.ToPointer();
            } 
        } 
        return null;
    }
}
