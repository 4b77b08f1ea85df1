/*
 * Lists what a food slot can hold, from Empty to special items.
 */
namespace Common.Model
{
    public enum FoodType
	{
		Empty,
		Food1,
		Food2,
		Food3,
		BadFood,
		Rat,
		Hand,
		MysteryBox
	}
}
