namespace Common.Pack {
    /// <summary>
    /// On-screen message kinds; DeadHeat is a draw.
    /// </summary>
    public enum MessTypes {
		Good,
		AlreadyHave,
		TooLate,
		YouFailed,
		YouWon,
		ToManyTrash,
		Trash,
		TrashAppears,
		RatAppears,
		Warning,
		Intro,
		DeadHeat, /*Ничья*/

		TrashCleared = Good, YouClearedTrash = Good, Hand = Good,
		ToLow = AlreadyHave, YouMessedIt = AlreadyHave,
		Looser = TooLate, YouHaveAllFood = TooLate,
		MoreHolding = YouFailed, YouLose = YouFailed,
		WinPoints = YouWon, YouWin = YouWon, Served = YouWon,
		ToMutch = ToManyTrash, YouMessedItUp = ToManyTrash, Cheat = ToManyTrash,
		YouDoNotHaveIt = Trash,
		ShowDoor = TrashAppears, ItsTrash = TrashAppears, OnTrash = TrashAppears,
		ShowFly = RatAppears, ItsRat = RatAppears, OnRat = RatAppears,
		Start = Intro,
		Draw = DeadHeat, MysteryTie = DeadHeat
	}
}
