/*
 * Identifies which message is shown to the player, such as outcomes and warnings.
 */
namespace Common.Pack {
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
		DeadHeat /*Ничья*/
	}
}
