namespace Common.Model
{
    /// <summary>
    /// Card contents; Empty is the first value, so a default FoodType is Empty.
    /// </summary>
    public enum FoodType
	{
		Empty,
		Food1,
		Food2,
		Food3,
		BadFood,
		Rat,
		Hand,
		MysteryBox,

		None = Empty,
		MilkShake = Food1, Burger = Food1, FirstFood = Food1, Red = Food1, MEAT = Food1, BANANA = Food1, FoodFruit = Food1,
		Cheese = Food2, Pizza = Food2, SecondFood = Food2, Blue = Food2, SUBSTANCIOUS = Food2, LEMON = Food2, FoodBurger = Food2,
		FriedChicken = Food3, Snack = Food3, ThirdFood = Food3, Green = Food3, VEGETABLE = Food3, PIE = Food3, FoodVegetable = Food3,
		Trash = BadFood, Probiotics = BadFood,
		FlyCh = Rat,
		FlyF = MysteryBox, MysteriesBox = MysteryBox
	}
}
