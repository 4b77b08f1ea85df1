/*
 * Common contract of the level controllers: Dispose releases their stream listeners.
 */
namespace Cave.Core
{
	interface IController
	{
		void Dispose();
	}
}
