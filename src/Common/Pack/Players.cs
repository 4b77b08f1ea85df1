/*
 * Identifies one of the two players.
 */
namespace Common.Pack {
    public enum Players
    {
        Player1,
        Player2
    }
}
