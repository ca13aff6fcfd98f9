/*
 * Wraps an operation, keeping only its ID as a settable Id.
 */
namespace GeniusExcel.Functions
{
  public class Function
  {
    public string Id { get; set; }

    public Function(Dortedex.Genius.GeniusExcel.Operation operation)
    {
      Id = operation.ID;
    }
  }
}
