/*
 * Keeps a reference to the main view model supplied at construction.
 */
namespace Pollux.Commands
{
	class PBCommands
	{
		private MainViewModel mMainVM;

		public PBCommands(MainViewModel vm)
		{
			mMainVM = vm;
		}


		public void NewProject(object param)
		{

		}

	}
}
