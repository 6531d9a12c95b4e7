/*
 * Assembly attribute holding three update settings, fixed by its constructor and exposed read-only
 * to code that reads the assembly's attributes.
 */
using System;

[System.Runtime.InteropServices.ComVisible(false)]
[AttributeUsage(AttributeTargets.Assembly)]
public sealed class ZalrozoDTUpdateable : Attribute
{
    private string _savePath;
    private bool _isUpdate;
    private int _updateInterval;

    //=================自动升级模块属性:GAMEDT.EXE======================
    //SavePath:string   升级保存路径,可以为网络路径或本地路径
    //IsUpdate:bool     软件开启时是否更新
    //UpdateInterval:int   软件开启时更新的时间间隔
    public ZalrozoDTUpdateable(string SavePath, int UpdateInterval, bool IsUpdate)
    {
        // Arguments come as path, interval, flag, unlike the property order, so attribute usages
        // must follow this order.
        _savePath = SavePath;
        _updateInterval = UpdateInterval;
        _isUpdate = IsUpdate;
    }

    public string SavePath
    {
        get
        {
            return _savePath;
        }
    }


    public bool IsUpdate
    {
        get
        {
            return _isUpdate;
        }
    }

    public int UpdateInterval
    {
        get 
        { 
            // Kept as passed, unchecked, so zero or negative values reach readers unchanged.
            return _updateInterval;
        }
    }

}
