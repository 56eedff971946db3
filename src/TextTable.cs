/*
 * Wraps one ConfigOperator as a single process-wide text table. The constructor registers the
 * instance and throws if one already exists. AddTextMap loads files through ResourceManager into
 * that shared config, and GetString reads keys from it.
 */
using System;
using System.Collections.Generic;

public class TextTable
{
    public static TextTable Singleton
    {
        get;
        private set;
    }

    private ConfigOperator _textConfig;

    public TextTable()
    {
        if (Singleton == null)
        {
            Singleton = this;
            _textConfig = new ConfigOperator();
        }
        else
        {
            throw new Exception();
        }
    }

    public string GetString(string key)
    {
        return _textConfig.GetStringValue(key);
    }


    public void AddTextMap(string fileName)
    {
        _textConfig.Read(ResourceManager.Singleton.LoadTextFile(fileName), false);
    }

    //读取txt文件表格专用，特定格式配表，不建议取用
    public List<string[]> GetList(string fileName)
    {
        return _textConfig.ReadTextTable(ResourceManager.Singleton.LoadTextFile(fileName), new string[] { "\t", " " });
    }

    public void Write(string name, string value)
    {
        _textConfig.Write(name, value, string.Empty);
    }

    public void Clear()
    {
        _textConfig.Dispose();
    }
}
