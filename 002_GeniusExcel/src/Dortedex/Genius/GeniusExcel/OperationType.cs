/*
 * Defines two operation kinds, each fixed to an explicit integer value.
 */
namespace Dortedex.Genius.GeniusExcel
{
  public enum OperationType : int
  {
    Function = 0,
    Query = 1,
  }
}
