/*
 * Plain data types that describe IPC services. A TypeDescriptor lists namespaces and services, and
 * each service holds endpoints giving data types, return type, direction, property or command
 * kind, size and name. The types have no behaviour of their own.
 */
using System.Runtime.Serialization;

namespace UtilsIPC
{
  [DataContract]
  public enum EPStateType
  {
    Property,
    Command
  }
  [DataContract]
  public enum EPDirectionType
  {
    Child2Parent,
    Parent2Child,
    Child2ParentMinMax
  }
  public class EndPoint
  {
    public string DataType0 { get; set; }
    public string DataType1 { get; set; }
    public string ReturnType { get; set; }
    public EPDirectionType Direction { get; set; }
    public EPStateType StateType { get; set; }
    public int Size { get; set; }
    public string Name { get; set; }
  }
  public class IPCService
  {
    /// <summary>
    /// Defaults to an empty array so Endpoints can be enumerated without a null check; Services and
    /// UsedNamespaces have no default and can be null.
    /// </summary>
    public EndPoint[] Endpoints { get; set; } = new EndPoint[0];
    public bool Global { get; set; }
    public string TypeName { get; set; }
  }
  public class TypeDescriptor
  {
    public string[] UsedNamespaces { get; set; }
    public IPCService[] Services { get; set; }
  }
}
