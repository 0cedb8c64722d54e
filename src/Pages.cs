namespace Quatelix
{
	/// <summary>
	/// The pages in the order of Main's array; a page asks for the next with ChangePage((int)page).
	/// </summary>
	public enum Pages
	{
		Age,
		Preload,
		Home,
		Share,
		Mode,
		Tutorial,
		Video,
		Replay
	}
}
