/*
 * Serializable carriers that pair one or two payload values with an Info text and an optional
 * ReturnName. The parameterless constructors leave every property at its default. The others set
 * Info to empty text when it is omitted, and set ReturnName only when it is passed, so it stays
 * null otherwise.
 */
using System;

namespace UtilsIPC;

[Serializable]
public class IPCValueWrapper<T>
{
    public T Value1 { get; set; }
    public string Info { get; set; }
    public string ReturnName {  get; set; }

    public IPCValueWrapper() { }
    public IPCValueWrapper(T val, string info = "") 
    {
        Value1 = val;
        Info = info;
    }
    public IPCValueWrapper(T val, string retName, string info = "")
    {
        Value1 = val;
        Info = info;
        ReturnName = retName;
    }
}

[Serializable]
public class IPCValueWrapper<T1,T2>
{
    public T1 Value1 { get; set; }
    public T2 Value2 { get; set; }
    public string Info { get; set; }
    public string ReturnName { get; set; }

    public IPCValueWrapper() { }
    public IPCValueWrapper(T1 val1, T2 val2, string info = "")
    {
        Value1 = val1;
        Value2 = val2;
        Info = info;
    }
    public IPCValueWrapper(T1 val1, T2 val2, string retName, string info = "")
    {
        Value1 = val1;
        Value2 = val2;
        Info = info;
        ReturnName = retName;
    }
}
