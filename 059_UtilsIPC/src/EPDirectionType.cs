/*
 * Gives the direction of pipe traffic as seen from the server: it either sends or receives.
 */
namespace UtilsIPC
{
  public enum EPDirectionType
  {
    ServerSend,
    ServerReceive,
  }
}
