/*
 * Lists the two endpoint state kinds, Replay and Observable.
 */
namespace UtilsIPC
{
  public enum EPStateType
  {
    Replay, // Должно быть первым (или с наименьшим значением) т.к. может быть вычислено по Enum.MinValue
    Observable,
  }
}
