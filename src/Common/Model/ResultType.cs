/*
 * Three possible outcomes of a comparison: Equal, Win or Lose.
 */
namespace Common.Model
{
    public enum ResultType
    {
        Equal,
        Win,
        Lose
    }
}
