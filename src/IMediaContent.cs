namespace Quatelix
{
	/// <summary>
	/// One state of a media card: download, progress, play or delete confirmation.
	/// </summary>
	public interface IMediaContent
	{
		void Reset();
		void Show(float delay = 0);
		void Hide();
	}
}
