/*
 * Names the kinds of customers the game model can represent.
 */
namespace Common.Model
{
	public  enum Customer
	{
		Clown,
		Family,
		Kid,
		MovieStar,
		Robber,
		Slob,
		WarHero
	}
}
